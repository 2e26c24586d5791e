using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using SharpDX.DirectInput;
using System.Windows.Forms;

/// <summary>
/// Single instance that polls the joysticks and sends the mapped
/// commands over UDP.
/// </summary>
public sealed class UdpJoystickSender
{
    private static UdpJoystickSender _instance;
    private readonly Thread _thread;
    private volatile bool _shouldStop = true;
    private readonly Object _lockObject;

    private UdpJoystickSender()
    {
        _lockObject = new Object();
        _thread = new Thread(new ThreadStart(UdpSend));
        _thread.Name = "Mapper2 UDP send function";
    }

    /// <summary>
    /// Start sending a UDP message to the destination specified
    /// in the configuration file.
    /// </summary>
    private void SendUdpMessage(int port, string toSend, string button)
    {
        // The button's flag flips on each of its calls, so only every other qualifying event is
        // sent. Buffered data reports both the press and the release of a button, so this sends
        // once per pair. Each button of each device has its own flag.
        bool isReady;
        if (!AppState.isReadyToSend.TryGetValue(button, out isReady) || isReady)
        {
            // The terminator is appended as "\n\r", in that order, before ASCII encoding.
            toSend += "\n\r";
            var sendMessage = Encoding.ASCII.GetBytes(toSend);
            NetworkState.ep = new IPEndPoint(NetworkState.bcUDP, port);
            NetworkState.clientUDP.Send(sendMessage, sendMessage.Length, NetworkState.ep);
            AppState.isReadyToSend[button] = false;
            return;
        }
        AppState.isReadyToSend[button] = true;
    }

    private void UdpSend()
    {
        string butid;
        string productName, command, instanceGuid;

        int offsetLength = 0;

        productName = String.Empty;

        instanceGuid = String.Empty;

        NetworkState.clientUDP = new UdpClient();

        while (IsRunning())
        {
            for (int i = 0; i < JoystickRegistry.DeviceCount; i++)
            {
                JoystickRegistry.Joysticks[i].Poll();
                foreach (JoystickUpdate state in JoystickRegistry.Joysticks[i].GetBufferedData())
                {
                    JoystickOffset jOffset = state.Offset;
                    // Offsets look like "Buttons12". The length test guards Substring(0, 7), and
                    // the remainder "12" becomes the key used in the device section.
                    offsetLength = jOffset.ToString().Length;
                    if (offsetLength >= 7)
                    {
                        if (jOffset.ToString().Substring(0, 7) == "Buttons")
                        {

                            productName = JoystickRegistry.Joysticks[i].Information.ProductName;
                            // Manual and Auto both take the name from this stripped value, so the
                            // section names written at binding time match those looked up here.
                            productName = productName.Replace("DirectInput ", string.Empty);
                            butid = jOffset.ToString().Substring(7, offsetLength - 7);
                            instanceGuid = JoystickRegistry.Joysticks[i].Information.InstanceGuid.ToString();

                            AppState.PreviousProductName = AppState.LastProductName;
                            AppState.PreviousObjectName = AppState.LastObjectName;
                            AppState.PreviousInstanceGuid = AppState.LastInstanceGuid;
                            AppState.LastProductName = productName;
                            AppState.LastObjectName = butid;
                            AppState.LastInstanceGuid = instanceGuid;
                            if (JoystickRegistry.Mode == "Manual")
                            {
                                // Picked up by the countdown loop in pressButton on the UI thread.
                                AppState.ButtonPressed = true;
                            }
                            else if (JoystickRegistry.Mode == "Auto")
                            {
                                command = null;
                                int port = 0;

                                if (ConfigStore.Ini.Sections.ContainsSection(productName + @"(" + instanceGuid))
                                {
                                    command = ConfigStore.Ini[productName + @"(" + instanceGuid][butid];
                                    if (command != null && command != string.Empty)
                                    {
                                        string[] portAndCommand = command.Split(',');
                                        // Port comes first in the value. It is taken from the
                                        // [outputs] entry when the binding was recorded.
                                        port = Int32.Parse(portAndCommand[0]);
                                        command = portAndCommand[1];
                                    }

                                }
                                // Sends only when the section and key exist and a nonzero port was
                                // parsed.
                                if (command != string.Empty && command != null && port != 0)
                                {
                                    SendUdpMessage(port, command, instanceGuid + "," + butid);
                                }
                            }
                        }
                    }
                }
            }
            // A 10 ms pause per pass over all devices limits CPU use between polls.
            Thread.Sleep(10);
            Application.DoEvents();

        }
        // Reached only after StopWorker clears the running flag, so the client lives as long as
        // the loop.
        NetworkState.clientUDP.Close();
    }

    /// <summary>
    /// Initialize an instance of this class and start the polling on 
    /// another thread.
    /// </summary>
    public static void Start()
    {
        // A running worker is kept, so Shutdown always reaches the one thread that polls.
        if (_instance != null && _instance.IsRunning())
        {
            return;
        }
        _instance = new UdpJoystickSender();
        _instance.StartWorker();
    }

    /// <summary>
    /// Stop the polling thread if it was started.
    /// </summary>
    public static void Shutdown()
    {
        if (_instance != null)
        {
            _instance.StopWorker();
        }
    }

    /// <summary>
    /// Predicate for the "should stop" variable.
    /// </summary>
    /// <returns><c>true</c> if this instance is stopped, otherwise <c>false</c>.</returns>
    public bool IsStopped()
    {
        lock (_lockObject)
        {
            return _shouldStop;
        }
    }

    /// <summary>
    /// Predicate for the "shouldn't stop" variable
    /// </summary>
    /// <returns><c>true</c> if the thread should continue, <c>false</c> otherwise.</returns>
    public bool IsRunning()
    {
        lock (_lockObject)
        {
            return !_shouldStop;
        }
    }

    /// <summary>
    /// Specifically, start the "should continue" and actual
    /// thread startup.
    /// </summary>
    public void StartWorker()
    {
        lock (_lockObject)
        {
            // A Thread can be started once. The check keeps repeated calls on one instance from
            // starting it again.
            if (_shouldStop)
            {
                _shouldStop = false;
                _thread.Start();
            }
        }
    }

    /// <summary>
    /// Specifically, the "should stop" setting for the thread.
    /// </summary>
    public void StopWorker()
    {
        lock (_lockObject)
        {
            if (_shouldStop)
            {
                return;
            }
            // The loop exits on its next IsRunning check. This call does not wait for it.
            _shouldStop = true;
        }
    }
}
