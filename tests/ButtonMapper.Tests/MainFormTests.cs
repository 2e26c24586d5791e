using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The program's state is static, so only one MainForm may be open at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A settings file and a stand-in file in a temporary folder, with [Sim] Jump bound to button 3 of
/// Pad, and a MainForm opened on them as Program opens it. Disposing closes the form, which stops
/// the polling thread.
/// </summary>
internal sealed class Session : IDisposable
{
    public const string PadGuid = "6f1d2b61-d5a0-11cf-bfc7-444553540000";
    public const string StickGuid = "6f1d2b61-d5a0-11cf-bfc7-444553540001";
    public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    public readonly UdpClient Receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
    public readonly int Port;
    public readonly MainForm Form;

    public Session(params string[] args)
    {
        Directory.CreateDirectory(Folder);
        Port = ((IPEndPoint)Receiver.Client.LocalEndPoint).Port;
        Receiver.Client.ReceiveTimeout = 1500;
        ConfigStore.ConfigPath = Path.Combine(Folder, "settings.ini");
        File.WriteAllText(ConfigStore.ConfigPath, "[general]\nip address=127.0.0.1\n[outputs]\nSim=" + Port + "\nLights=5001\n" +
            "[Sim]\nJump=Pad(" + PadGuid + "\nFire=\n[Lights]\nOn=\nOff=\n[Pad(" + PadGuid + "]\n3=" + Port + ",Jump\n");
        Environment.SetEnvironmentVariable("DIRECTINPUT_STANDIN", Path.Combine(Folder, "joysticks.txt"));
        File.WriteAllText(Path.Combine(Folder, "joysticks.txt"),
            "device;Gamepad;" + PadGuid + ";DirectInput Pad\ndevice;Joystick;" + StickGuid + ";Stick\n");
        JoystickRegistry.DeviceCount = 0;
        JoystickRegistry.Mode = "Manual";
        AppState.isReadyToSend = true;
        Form = new MainForm();
        Form.CommandLineArgs = new[] { "ButtonMapper.exe" }.Concat(args).ToArray();
        Form.Show();
    }

    public T Get<T>(string field)
    {
        return (T)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
    }

    public object[] Items(string list)
    {
        return Get<ListBox>(list).Items.Cast<object>().ToArray();
    }

    public void Dispose()
    {
        Form.Close();
        Form.Dispose();
        Receiver.Close();
        Directory.Delete(Folder, true);
    }
}

public class MainFormTests
{
    [Fact]
    public void Start_ListsOutputsFirstOutputsCommandsAndDevices()
    {
        using (Session s = new Session())
        {
            Assert.Equal(new object[] { "Sim", "Lights" }, s.Items("list_buttons"));
            Assert.Equal(new object[] { "Jump", "Fire" }, s.Items("list_actions"));
            Assert.Equal("Devices:2", s.Get<ToolStripStatusLabel>("stripDevCount").Text);
        }
    }
}
