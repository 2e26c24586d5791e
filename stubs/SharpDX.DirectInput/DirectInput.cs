// Stand-in for SharpDX.DirectInput, which is not served by the package registry here and needs
// Windows and a real game controller. It keeps the namespace and only the members Button Mapper
// calls. Devices and button presses come from the text file named by the environment variable
// DIRECTINPUT_STANDIN (no variable or no file: no devices), one entry a line:
//   device;<DeviceType>;<instance GUID>;<product name>
//   press;<instance GUID>;<JoystickOffset>    (appended while the program runs)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SharpDX.DirectInput
{
    public enum DeviceType { Supplemental, Flight, FirstPerson, Driving, Gamepad, Joystick }

    public enum DeviceEnumerationFlags { AllDevices }

    public enum JoystickOffset
    {
        X, Y, Z,
        Buttons0, Buttons1, Buttons2, Buttons3, Buttons4, Buttons5, Buttons6, Buttons7,
        Buttons8, Buttons9, Buttons10, Buttons11, Buttons12, Buttons13, Buttons14, Buttons15,
        Buttons16, Buttons17, Buttons18, Buttons19, Buttons20, Buttons21, Buttons22, Buttons23,
        Buttons24, Buttons25, Buttons26, Buttons27, Buttons28, Buttons29, Buttons30, Buttons31
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; set; }
        public string ProductName { get; set; }
    }

    public struct JoystickUpdate
    {
        public JoystickOffset Offset { get; set; }
    }

    public class JoystickProperties
    {
        public int BufferSize { get; set; }
    }

    public class DirectInput
    {
        /// <summary>
        /// The whole stand-in file, read so that a line being appended is not cut off.
        /// </summary>
        internal static string ReadFile()
        {
            string path = Environment.GetEnvironmentVariable("DIRECTINPUT_STANDIN");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return string.Empty;
            }
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The device lines whose type is the one asked for, in file order.
        /// </summary>
        public IList<DeviceInstance> GetDevices(DeviceType deviceType, DeviceEnumerationFlags flags)
        {
            return ReadFile().Split('\n')
                .Select(line => line.Trim().Split(';'))
                .Where(f => f.Length == 4 && f[0] == "device" && f[1] == deviceType.ToString())
                .Select(f => new DeviceInstance { InstanceGuid = new Guid(f[2]), ProductName = f[3] })
                .ToList();
        }
    }

    public class Joystick
    {
        private readonly List<JoystickUpdate> _buffer = new List<JoystickUpdate>();
        private int _readFrom = -1;

        public Joystick(DirectInput directInput, Guid instanceGuid)
        {
            Properties = new JoystickProperties();
            Information = Enum.GetValues(typeof(DeviceType)).Cast<DeviceType>()
                .SelectMany(t => directInput.GetDevices(t, DeviceEnumerationFlags.AllDevices))
                .First(d => d.InstanceGuid == instanceGuid);
        }

        public JoystickProperties Properties { get; private set; }

        public DeviceInstance Information { get; private set; }

        /// <summary>
        /// Presses are read from the file's end as it is now.
        /// </summary>
        public void Acquire()
        {
            _readFrom = DirectInput.ReadFile().Length;
        }

        /// <summary>
        /// Buffers a press and a release for each whole press line of this device appended since
        /// the last call. Nothing is buffered while BufferSize is 0.
        /// </summary>
        public void Poll()
        {
            string text = DirectInput.ReadFile();
            int end = text.LastIndexOf('\n') + 1;
            if (_readFrom < 0 || end <= _readFrom)
            {
                return;
            }
            foreach (string line in text.Substring(_readFrom, end - _readFrom).Split('\n'))
            {
                string[] f = line.Trim().Split(';');
                if (f.Length == 3 && f[0] == "press" && new Guid(f[1]) == Information.InstanceGuid && Properties.BufferSize > 0)
                {
                    JoystickOffset offset = (JoystickOffset)Enum.Parse(typeof(JoystickOffset), f[2]);
                    _buffer.Add(new JoystickUpdate { Offset = offset });
                    _buffer.Add(new JoystickUpdate { Offset = offset });
                }
            }
            _readFrom = end;
        }

        public JoystickUpdate[] GetBufferedData()
        {
            JoystickUpdate[] data = _buffer.ToArray();
            _buffer.Clear();
            return data;
        }
    }
}
