/*
 * These tests drive a real MainForm through three things: the settings file, the joystick device
 * file and a loopback UDP socket. Each test builds a Session, which writes both files into a fresh
 * temporary folder, resets shared static state and shows the form. Button presses are appended to
 * the device file, and the datagrams they cause are read back from the socket. Private controls,
 * handlers and fields are reached by reflection, and each Session is disposed before the next one
 * opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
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
    /// <summary>
    /// Port 0 lets the system pick a free loopback port. That port becomes the Sim output in the
    /// settings, so anything sent to Sim lands here.
    /// </summary>
    public readonly UdpClient Receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
    public readonly int Port;
    public readonly MainForm Form;

    public Session(params string[] args)
    {
        Directory.CreateDirectory(Folder);
        Port = ((IPEndPoint)Receiver.Client.LocalEndPoint).Port;
        // Received waits at most 1.5 s, which turns "nothing was sent" into a null instead of a
        // hang.
        Receiver.Client.ReceiveTimeout = 1500;
        ConfigStore.ConfigPath = Path.Combine(Folder, "settings.ini");
        // The outputs are Sim (this socket's port) and Lights (5001). [Sim] Jump holds the device
        // key, and the device section maps button 3 to port and command, for example
        // 3=<Port>,Jump.
        File.WriteAllText(ConfigStore.ConfigPath, "[general]\nip address=127.0.0.1\n[outputs]\nSim=" + Port + "\nLights=5001\n" +
            "[Sim]\nJump=Pad(" + PadGuid + "\nFire=\n[Lights]\nOn=\nOff=\n[Pad(" + PadGuid + "]\n3=" + Port + ",Jump\n");
        // This is set before the form is created, so device enumeration reads this folder's
        // joysticks.txt, which lists one Gamepad and one Joystick.
        Environment.SetEnvironmentVariable("DIRECTINPUT_STANDIN", Path.Combine(Folder, "joysticks.txt"));
        File.WriteAllText(Path.Combine(Folder, "joysticks.txt"),
            "device;Gamepad;" + PadGuid + ";DirectInput Pad\ndevice;Joystick;" + StickGuid + ";Stick\n");
        // Statics left by an earlier session are reset here: the device count, Manual mode and the
        // send flags.
        JoystickRegistry.DeviceCount = 0;
        JoystickRegistry.Mode = "Manual";
        AppState.isReadyToSend.Clear();
        Form = new MainForm();
        // The first element takes the place of the executable name. The test's arguments are set
        // before Show, so Session("auto") already starts in Auto mode.
        Form.CommandLineArgs = new[] { "ButtonMapper.exe" }.Concat(args).ToArray();
        Form.Show();
    }

    public T Get<T>(string field)
    {
        // This reads a private MainForm field by name. A wrong name gives a null FieldInfo and
        // then a NullReferenceException.
        return (T)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
    }

    public object[] Items(string list)
    {
        return Get<ListBox>(list).Items.Cast<object>().ToArray();
    }

    /// <summary>
    /// The Binding box: device name, device GUID, button number.
    /// </summary>
    public string[] Binding()
    {
        return new[] { Get<TextBox>("textBox_Device").Text, Get<TextBox>("textBox_DeviceGuid").Text, Get<TextBox>("textBox_Button").Text };
    }

    public void Call(string handler)
    {
        // The private handler is invoked directly with the form as sender, so it must take
        // (object, EventArgs).
        typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { Form, EventArgs.Empty });
    }

    public void Press(string joystickObject, string guid = PadGuid)
    {
        // The trailing newline matters: polling only takes whole lines, and only lines appended
        // after the joystick was acquired.
        File.AppendAllText(Path.Combine(Folder, "joysticks.txt"), "press;" + guid + ";" + joystickObject + "\n");
    }

    /// <summary>
    /// The next datagram sent to the output's port, or null when none comes.
    /// </summary>
    public string Received()
    {
        IPEndPoint from = null;
        try
        {
            // This blocks until a datagram arrives or the timeout raises a SocketException, which
            // becomes null below. The bytes are decoded as ASCII.
            return Encoding.ASCII.GetString(Receiver.Receive(ref from));
        }
        catch (SocketException)
        {
            return null;
        }
    }

    public void Dispose()
    {
        // The form is closed first, stopping the poller that reads joysticks.txt before its folder
        // is deleted.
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
            // Outputs appear in file order. The first one, Sim, is selected, so its commands fill
            // list_actions, and both device lines are counted.
            Assert.Equal(new object[] { "Sim", "Lights" }, s.Items("list_outputs"));
            Assert.Equal(new object[] { "Jump", "Fire" }, s.Items("list_actions"));
            Assert.Equal("Devices:2", s.Get<ToolStripStatusLabel>("stripDevCount").Text);
        }
    }

    [Fact]
    public void Browse_ListsOutputsCommandsAndShowsBinding()
    {
        using (Session s = new Session())
        {
            // Jump is selected at start. Its value Pad(<guid> together with row 3 of the device
            // section gives the name, the GUID and the button.
            Assert.Equal(new[] { "Pad", Session.PadGuid, "3" }, s.Binding());
            s.Get<ListBox>("list_actions").SelectedIndex = 1;
            // Fire has an empty value, so all three boxes clear.
            Assert.Equal(new[] { "", "", "" }, s.Binding());
            s.Get<ListBox>("list_outputs").SelectedIndex = 1;
            Assert.Equal(new object[] { "On", "Off" }, s.Items("list_actions"));
        }
    }

    [Fact]
    public void Bind_PressInCountdownWritesBothRows_NoPressWritesNothing()
    {
        using (Session s = new Session())
        {
            s.Get<ListBox>("list_actions").SelectedIndex = 1;
            // The press comes from a pool thread while pressButton blocks this one. The 300 ms
            // delay puts the press after the joystick is acquired, because lines written earlier
            // are skipped.
            Task.Delay(300).ContinueWith(t => s.Press("Buttons5"));
            s.Call("pressButton");
            // Binding writes two rows. The command row names the device, and the device row maps
            // button 5 to the Sim port and Fire. ConfigStore.Ini already shows both rows, so it
            // was reloaded.
            Assert.Equal("Pad(" + Session.PadGuid, ConfigStore.Ini["Sim"]["Fire"]);
            Assert.Equal(s.Port + ",Fire", ConfigStore.Ini["Pad(" + Session.PadGuid]["5"]);
            Assert.Equal(new[] { "Pad", Session.PadGuid, "5" }, s.Binding());

            // With no press during the countdown, the file stays byte for byte the same.
            string before = File.ReadAllText(ConfigStore.ConfigPath);
            s.Call("pressButton");
            Assert.Equal(before, File.ReadAllText(ConfigStore.ConfigPath));
        }
    }

    [Fact]
    public void Clear_SaveEmptiesBothRowsAndTheBox()
    {
        using (Session s = new Session())
        {
            // With Jump selected, saving empties its command row and row 3 of the device section.
            s.Get<Button>("button_save").PerformClick();
            Assert.Equal("", ConfigStore.Ini["Sim"]["Jump"]);
            Assert.Equal("", ConfigStore.Ini["Pad(" + Session.PadGuid]["3"]);
            Assert.Equal(new[] { "", "", "" }, s.Binding());
        }
    }

    [Fact]
    public void Auto_SendsBoundCommandOncePerPress_ManualSendsNothing()
    {
        using (Session s = new Session())
        {
            Button auto = s.Get<Button>("button_press_start");
            Button manual = s.Get<Button>("button_press_stop");
            // Switching to Auto disables its own button and enables the Manual one.
            auto.PerformClick();
            Assert.Equal("Auto", JoystickRegistry.Mode);
            Assert.False(auto.Enabled);
            Assert.True(manual.Enabled);
            // An unbound button, an axis and a device without bindings send nothing.
            s.Press("Buttons4");
            s.Press("X");
            s.Press("Buttons3", Session.StickGuid);
            s.Press("Buttons3");
            s.Press("Buttons3");
            // Each press line buffers two updates with the same offset, yet only one datagram
            // follows per press. The payload is the command followed by \n\r.
            Assert.Equal("Jump\n\r", s.Received());
            Assert.Equal("Jump\n\r", s.Received());
            // A third receive times out after 1.5 s, which shows that the three earlier presses
            // sent nothing to this port.
            Assert.Null(s.Received());

            manual.PerformClick();
            Assert.Equal("Manual", JoystickRegistry.Mode);
            s.Press("Buttons3");
            // In Manual mode even a bound press sends nothing.
            Assert.Null(s.Received());
        }
        // A new session given the "auto" argument starts in Auto mode with its button disabled.
        using (Session s = new Session("auto"))
        {
            Assert.Equal("Auto", JoystickRegistry.Mode);
            Assert.False(s.Get<Button>("button_press_start").Enabled);
        }
    }

    [Fact]
    public void About_DoubleClickOnDeviceCountOpensDialog()
    {
        using (Session s = new Session())
        {
            Form about = null;
            // A WinForms timer ticks on this UI thread, so it can find and close the dialog while
            // the double-click call below is still in the dialog's message loop. Once the dialog
            // closes, that call returns with about already set.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                about = Application.OpenForms.OfType<AboutForm>().FirstOrDefault();
                if (about != null)
                {
                    timer.Stop();
                    about.Close();
                }
            };
            timer.Start();
            // OnDoubleClick is protected on ToolStripItem, hence the reflection; it raises the
            // label's DoubleClick event.
            typeof(ToolStripItem).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(s.Get<ToolStripStatusLabel>("stripDevCount"), new object[] { EventArgs.Empty });
            Assert.Equal("About Button Mapper", about.Text);
        }
    }

    [Fact]
    public void Close_StopsThePollingThread()
    {
        // There is no using block because Dispose is the step under test and must run before the
        // Join.
        Session s = new Session();
        // _instance is the static sender and _thread is its polling thread; they are read
        // privately so the thread itself can be watched.
        object sender = typeof(UdpJoystickSender).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Thread thread = (Thread)typeof(UdpJoystickSender).GetField("_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sender);
        Assert.True(thread.IsAlive);
        // A second Start keeps the running thread, so closing still stops it.
        UdpJoystickSender.Start();
        s.Dispose();
        // Join returns true only if the thread ends within 2 s of the close.
        Assert.True(thread.Join(2000));
    }
}
