/*
 * Reads an INI file from the roaming application data folder, enumerates DirectInput game
 * controllers, and shows the [outputs] entries with their commands so the user can bind one
 * joystick button to each command. The static holders JoystickRegistry, AppState, NetworkState and
 * ConfigStore are shared with UdpJoystickSender, whose polling thread records each button event
 * and, in Auto mode, sends the mapped command. The constructor must load the settings before
 * enumerating devices, and Load fills the lists before it starts the sender. In Manual mode a
 * double-click on a command waits for a button event from that thread and writes the binding back
 * to the INI.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IniParser;
using IniParser.Model;
using SharpDX.DirectInput;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Drawing;
using System.ComponentModel;
using System.Linq;

/// <summary>
/// Slots are filled from index 0 by DX_Input, so only the first DeviceCount entries of each array
/// hold a device.
/// </summary>
internal static class JoystickRegistry
{
    // JOYSTICK
    public static Guid[] DeviceGuids = new Guid[10] { Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty };
    public static Joystick[] Joysticks = new Joystick[10];
    public static string[] ProductNames = new string[10] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    public static int DeviceCount = 0;
    /// <summary>
    /// Either "Manual" or "Auto". The polling thread reads it on every button event to decide
    /// whether to just record the press or to send the mapped command.
    /// </summary>
    public static string Mode = "Manual";
}

internal static class AppState
{
    /// <summary>
    /// Written by the polling thread on every button event. The three Previous fields keep the
    /// values that the Last fields held just before that event.
    /// </summary>
    public static string LastProductName = string.Empty;
    public static string LastObjectName = string.Empty;
    public static string LastInstanceGuid = string.Empty;
    public static string PreviousProductName = string.Empty;
    public static string PreviousObjectName = string.Empty;
    public static string PreviousInstanceGuid = string.Empty;
    /// <summary>
    /// Reset to false by pressButton before its countdown starts, and set to true by the polling
    /// thread in Manual mode.
    /// </summary>
    public static bool ButtonPressed;
    /// <summary>
    /// Keyed "instanceGuid,buttonNumber"; a button with no entry yet counts as ready.
    /// </summary>
    public static Dictionary<string, bool> isReadyToSend = new Dictionary<string, bool>();
}

/// <summary>
/// bcUDP is the [general] "ip address" read by the form. The polling thread owns the client and the
/// endpoint each command is sent to.
/// </summary>
internal static class NetworkState
{
    public static IPAddress bcUDP;
    public static UdpClient clientUDP;
    public static IPEndPoint ep;
}

internal static class Program
{
    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new MainForm());
    }
}

public sealed class MainForm : Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button button_press_start;
    private System.Windows.Forms.Button button_press_stop;
    private System.Windows.Forms.ListBox list_outputs;
    private System.Windows.Forms.ListBox list_actions;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Button button_save;
    private System.Windows.Forms.TextBox textBox_Button;
    private System.Windows.Forms.TextBox textBox_Device;
    private System.Windows.Forms.Label label_button;
    private System.Windows.Forms.Label label_device;
    private System.Windows.Forms.Label label_step_1;
    private System.Windows.Forms.Label label_step_2;
    private System.Windows.Forms.Label label_step_3;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.StatusStrip statusBarHostProg;
    private System.Windows.Forms.ToolStripStatusLabel stripHostProg;
    private System.Windows.Forms.ToolStripStatusLabel stripDetectedProg;
    private System.Windows.Forms.ToolStripStatusLabel stripDevCount;
    private System.Windows.Forms.Label label_press_button;
    private System.Windows.Forms.TextBox textBox_DeviceGuid;

    /// <summary>
    /// Element 0 is the program path, so a Length above 1 means at least one argument was passed.
    /// </summary>
    public String[] CommandLineArgs = System.Environment.GetCommandLineArgs();

    /// <summary>
    /// Devices must be enumerated before the status label can show the count; for example, two
    /// controllers give "Devices:2".
    /// </summary>
    public MainForm()
    {
        InitializeComponent();
        init_settings();
        DX_Input();
        stripDevCount.Text = "Devices:" + JoystickRegistry.DeviceCount.ToString();
    }

    private void init_settings()
    {
        ConfigStore.Ini = ConfigStore.Parser.LoadFile(ConfigStore.ConfigPath);
        // IPAddress.Parse throws a FormatException if the value is not a valid address, which
        // stops the form from being built.
        NetworkState.bcUDP = IPAddress.Parse(ConfigStore.Ini["general"]["ip address"]);
        ConfigStore.ControlKeys = ConfigStore.Ini["outputs"];
        // Commands start from the section named by the first key under [outputs], matching
        // list_outputs' initial selection.
        KeyData firstoutput = ConfigStore.ControlKeys.First<KeyData>();
        ConfigStore.CurrentKeys = ConfigStore.Ini[firstoutput.KeyName];
    }

    /// <summary>
    /// Reloads the file after IniWriter has changed it, so that the polling thread and the Binding
    /// lookups see the new rows. ControlKeys keeps pointing at the collection from the earlier
    /// load.
    /// </summary>
    private void ini_specific_file_read()
    {
        ConfigStore.Ini = ConfigStore.Parser.LoadFile(ConfigStore.ConfigPath);
    }

    /// <summary>
    /// Appends the devices of six types in a fixed order to the next free slot. For example, one
    /// gamepad and one joystick fill slots 0 and 1 and leave DeviceCount at 2. Each slot then gets
    /// a Joystick that is opened and acquired.
    /// </summary>
    private void DX_Input()
    {
        DirectInput directInput = new DirectInput();

        foreach (DeviceInstance deviceInstance in directInput.GetDevices(DeviceType.Supplemental, DeviceEnumerationFlags.AllDevices))
        {
            JoystickRegistry.DeviceGuids[JoystickRegistry.DeviceCount] = deviceInstance.InstanceGuid;
            JoystickRegistry.ProductNames[JoystickRegistry.DeviceCount] = deviceInstance.ProductName;
            JoystickRegistry.DeviceCount++;
        }
        foreach (DeviceInstance deviceInstance in directInput.GetDevices(DeviceType.Flight, DeviceEnumerationFlags.AllDevices))
        {
            JoystickRegistry.DeviceGuids[JoystickRegistry.DeviceCount] = deviceInstance.InstanceGuid;
            JoystickRegistry.ProductNames[JoystickRegistry.DeviceCount] = deviceInstance.ProductName;
            JoystickRegistry.DeviceCount++;
        }
        foreach (DeviceInstance deviceInstance in directInput.GetDevices(DeviceType.FirstPerson, DeviceEnumerationFlags.AllDevices))
        {
            JoystickRegistry.DeviceGuids[JoystickRegistry.DeviceCount] = deviceInstance.InstanceGuid;
            JoystickRegistry.ProductNames[JoystickRegistry.DeviceCount] = deviceInstance.ProductName;
            JoystickRegistry.DeviceCount++;
        }
        foreach (DeviceInstance deviceInstance in directInput.GetDevices(DeviceType.Driving, DeviceEnumerationFlags.AllDevices))
        {
            JoystickRegistry.DeviceGuids[JoystickRegistry.DeviceCount] = deviceInstance.InstanceGuid;
            JoystickRegistry.ProductNames[JoystickRegistry.DeviceCount] = deviceInstance.ProductName;
            JoystickRegistry.DeviceCount++;
        }
        foreach (DeviceInstance deviceInstance in directInput.GetDevices(DeviceType.Gamepad, DeviceEnumerationFlags.AllDevices))
        {
            JoystickRegistry.DeviceGuids[JoystickRegistry.DeviceCount] = deviceInstance.InstanceGuid;
            JoystickRegistry.ProductNames[JoystickRegistry.DeviceCount] = deviceInstance.ProductName;
            JoystickRegistry.DeviceCount++;
        }
        foreach (DeviceInstance deviceInstance in directInput.GetDevices(DeviceType.Joystick, DeviceEnumerationFlags.AllDevices))
        {
            JoystickRegistry.DeviceGuids[JoystickRegistry.DeviceCount] = deviceInstance.InstanceGuid;
            JoystickRegistry.ProductNames[JoystickRegistry.DeviceCount] = deviceInstance.ProductName;
            JoystickRegistry.DeviceCount++;
        }
        if (JoystickRegistry.DeviceCount > 0)
        {
            for (int i = 0; i < JoystickRegistry.DeviceCount; i++)
            {
                JoystickRegistry.Joysticks[i] = new Joystick(directInput, JoystickRegistry.DeviceGuids[i]);
                // The buffer size has to be set before Acquire, because the polling thread reads
                // events with GetBufferedData.
                JoystickRegistry.Joysticks[i].Properties.BufferSize = 128;
                JoystickRegistry.Joysticks[i].Acquire();
            }
        }
    }

    /// <summary>
    /// Bound to Load. Setting SelectedIndex in init_outputs raises the change handlers, which fill
    /// list_actions and the Binding box.
    /// </summary>
    private void MainForm_Load(object sender, EventArgs e)
    {
        // The lists are filled before the sender thread starts. Any command-line argument switches
        // straight to Auto mode, which also minimizes the window.
        init_outputs();

        UdpJoystickSender.Start();
        if (CommandLineArgs.Length > 1)
        {
            button_press_mode("Auto");
        }
    }

    /// <summary>
    /// Setting SelectedIndex raises SelectedIndexChanged, which calls init_actions for the first
    /// output.
    /// </summary>
    private void init_outputs()
    {
        list_outputs.Items.Clear();
        foreach (KeyData a in ConfigStore.ControlKeys)
        {
            list_outputs.Items.Add(a.KeyName);
        }
        this.list_outputs.SelectedIndex = 0;
    }

    /// <summary>
    /// The output name is also the name of a section whose keys are the commands. When that section
    /// has no keys, no selection is made, so the Binding box is not refreshed.
    /// </summary>
    private void init_actions(string output)
    {
        list_actions.Items.Clear();
        ConfigStore.CurrentKeys = ConfigStore.Ini[output];
        foreach (KeyData b in ConfigStore.CurrentKeys)
        {
            list_actions.Items.Add(b.KeyName);
        }
        if (list_actions.Items.Count > 0)
        {
            this.list_actions.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Despite its name, this handles list_outputs.SelectedIndexChanged.
    /// </summary>
    private void list_actions_Event(object sender, EventArgs e)
    {
        init_actions(list_outputs.SelectedItem.ToString());
    }

    private void button_press_mode_Auto(object sender, EventArgs e)
    {
        button_press_mode("Auto");
    }

    /// <summary>
    /// Any other string changes only Mode and leaves the buttons as they were. Mode is written
    /// last, after the buttons are updated.
    /// </summary>
    private void button_press_mode(string mode)
    {
        if (mode == "Auto")
        {
            button_press_start.Enabled = false;
            button_press_stop.Enabled = true;
            WindowState = FormWindowState.Minimized;
        }

        if (mode == "Manual")
        {
            button_press_start.Enabled = true;
            button_press_stop.Enabled = false;
        }
        JoystickRegistry.Mode = mode;
    }

    private void button_press_mode_Manual(object sender, EventArgs e)
    {
        button_press_mode("Manual");
    }

    /// <summary>
    /// Example: the value "Pad(guid" shows "Pad" and "guid". The scan then finds the key whose
    /// value has the command after the comma, cut at any '@', so "3=5000,Jump" shows button 3 for
    /// Jump.
    /// </summary>
    private void bind_selected_Event(object sender, EventArgs e)
    {
        textBox_Device.Text = string.Empty;
        this.textBox_DeviceGuid.Text = string.Empty;
        textBox_Button.Text = string.Empty;
        // The value under [output] for this command has the form "Product(Guid", with no closing
        // parenthesis. That same string names the device section holding "button=port,command".
        if (list_actions.SelectedItem != null && ConfigStore.Ini[list_outputs.SelectedItem.ToString()][list_actions.SelectedItem.ToString()] != string.Empty)
        {
            string deviceSection = ConfigStore.Ini[list_outputs.SelectedItem.ToString()][list_actions.SelectedItem.ToString()];
            string[] parts = deviceSection.Split('(');
            textBox_Device.Text = parts[0];
            this.textBox_DeviceGuid.Text = parts[1];
            foreach (KeyData kb1 in ConfigStore.Ini[deviceSection])
            {
                if (kb1.Value != string.Empty)
                {
                    parts = kb1.Value.Split(',');

                    // Every matching key overwrites the box, so the last match in the section is
                    // the one shown.
                    if (parts[1].Split('@')[0] == list_actions.SelectedItem.ToString())
                    {
                        textBox_Button.Text = kb1.KeyName;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Bound to a double-click on the device-count status label. The dialog is modal and is
    /// disposed once it closes.
    /// </summary>
    private void mouse_click_help(object sender, EventArgs e)
    {
        AboutForm h_frm = new AboutForm();
        h_frm.ShowDialog();
        h_frm.Dispose();
    }

    /// <summary>
    /// Bound to a double-click on a command. The wait runs on the UI thread, and DoEvents keeps the
    /// label repainting while the polling thread sets ButtonPressed. There is one sleep before the
    /// loop and at most ten inside it, so the wait lasts about eleven seconds at most.
    /// </summary>
    private void pressButton(object sender, EventArgs e)
    {
        if (JoystickRegistry.Mode == "Manual")
        {
            int counter = 10;
            this.label_press_button.Text = "Hit button in: " + counter.ToString();
            Application.DoEvents();
            // Cleared here so that a press from before the double-click is not taken as the new
            // binding.
            AppState.ButtonPressed = false;
            Thread.Sleep(1000);
            while (!AppState.ButtonPressed && counter > 0)
            {
                counter--;
                this.label_press_button.Text = "Hit button in: " + counter.ToString();
                Application.DoEvents();
                Thread.Sleep(1000);
            }
            // Set only when a press arrived before the countdown ran out. On timeout nothing is
            // written.
            if (AppState.ButtonPressed)
            {
                textBox_Device.Text = AppState.LastProductName;
                textBox_DeviceGuid.Text = AppState.LastInstanceGuid;
                // Two rows are written. [output] command=Product(Guid, then [Product(Guid]
                // button=port,command. For example, output port 5000, command Jump and "Buttons3"
                // on Pad give [Pad(guid] 3=5000,Jump.
                IniWriter.addrow(this.list_outputs.SelectedItem.ToString(), list_actions.SelectedItem.ToString(), textBox_Device.Text + "(" + textBox_DeviceGuid.Text);
                textBox_Button.Text = AppState.LastObjectName;
                IniWriter.addrow(textBox_Device.Text + "(" + textBox_DeviceGuid.Text, AppState.LastObjectName, ConfigStore.Ini["outputs"][list_outputs.SelectedItem.ToString()] + "," + list_actions.SelectedItem.ToString());
                // Without this reload, Auto mode would keep sending from the mapping as it was
                // before the edit.
                ini_specific_file_read();
            }
            this.label_press_button.Text = string.Empty;
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Both rows are written with empty values. bind_selected_Event skips empty values and the
    /// sender skips empty commands, so the binding stops working once the file is reloaded.
    /// </summary>
    private void saveInfo()
    {
        // The device row is cleared only when a button is shown, because its key is the button
        // number.
        IniWriter.addrow(list_outputs.SelectedItem.ToString(), list_actions.SelectedItem.ToString(), string.Empty);
        if (textBox_Button.Text != string.Empty)
        {
            IniWriter.addrow(textBox_Device.Text + "(" + textBox_DeviceGuid.Text, textBox_Button.Text, string.Empty);
            textBox_Button.Text = string.Empty;
        }

        textBox_Device.Text = string.Empty;
        textBox_DeviceGuid.Text = string.Empty;
        ini_specific_file_read();
    }

    private void saveInfoEvent(object sender, EventArgs e)
    {
        saveInfo();
    }

    /// <summary>
    /// Only sets the stop flag. The worker leaves its loop on its next check and then closes the
    /// UDP client.
    /// </summary>
    private void close_event(object sender, FormClosedEventArgs e)
    {
        UdpJoystickSender.Shutdown();
    }

    /// <summary>
    /// components is disposed only when Dispose is called from code, not from the finalizer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Besides layout, this wires the handlers: the Auto and Manual buttons, both lists' selection
    /// changes, the double-click on a command, Save, the status-label double-click, FormClosed and
    /// Load.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        this.button_press_start = new System.Windows.Forms.Button();
        this.button_press_stop = new System.Windows.Forms.Button();
        this.list_outputs = new System.Windows.Forms.ListBox();
        this.list_actions = new System.Windows.Forms.ListBox();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.textBox_DeviceGuid = new System.Windows.Forms.TextBox();
        this.button_save = new System.Windows.Forms.Button();
        this.textBox_Button = new System.Windows.Forms.TextBox();
        this.textBox_Device = new System.Windows.Forms.TextBox();
        this.label_button = new System.Windows.Forms.Label();
        this.label_device = new System.Windows.Forms.Label();
        this.label_step_1 = new System.Windows.Forms.Label();
        this.label_step_2 = new System.Windows.Forms.Label();
        this.label_step_3 = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.statusBarHostProg = new System.Windows.Forms.StatusStrip();
        this.stripHostProg = new System.Windows.Forms.ToolStripStatusLabel();
        this.stripDetectedProg = new System.Windows.Forms.ToolStripStatusLabel();
        this.stripDevCount = new System.Windows.Forms.ToolStripStatusLabel();
        this.label_press_button = new System.Windows.Forms.Label();
        this.groupBox1.SuspendLayout();
        this.statusBarHostProg.SuspendLayout();
        this.SuspendLayout();
        // 
        // button_press_start
        // 
        this.button_press_start.Image = (System.Drawing.Image)resources.GetObject("button_press_start.Image");
        this.button_press_start.Location = new System.Drawing.Point(12, 12);
        this.button_press_start.Name = "button_press_start";
        this.button_press_start.Size = new System.Drawing.Size(131, 55);
        this.button_press_start.TabIndex = 0;
        this.button_press_start.Text = "Auto";
        this.button_press_start.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.button_press_start.UseVisualStyleBackColor = true;
        this.button_press_start.Click += new System.EventHandler(this.button_press_mode_Auto);
        // 
        // button_press_stop
        // 
        this.button_press_stop.Enabled = false;
        this.button_press_stop.Image = (System.Drawing.Image)resources.GetObject("button_press_stop.Image");
        this.button_press_stop.Location = new System.Drawing.Point(286, 12);
        this.button_press_stop.Name = "button_press_stop";
        this.button_press_stop.Size = new System.Drawing.Size(131, 55);
        this.button_press_stop.TabIndex = 1;
        this.button_press_stop.Text = "Manual";
        this.button_press_stop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.button_press_stop.UseVisualStyleBackColor = true;
        this.button_press_stop.Click += new System.EventHandler(this.button_press_mode_Manual);
        // 
        // list_outputs
        // 
        this.list_outputs.FormattingEnabled = true;
        this.list_outputs.Location = new System.Drawing.Point(12, 99);
        this.list_outputs.Name = "list_outputs";
        this.list_outputs.Size = new System.Drawing.Size(187, 238);
        this.list_outputs.TabIndex = 2;
        this.list_outputs.SelectedIndexChanged += new System.EventHandler(this.list_actions_Event);
        // 
        // list_actions
        // 
        this.list_actions.FormattingEnabled = true;
        this.list_actions.Location = new System.Drawing.Point(230, 99);
        this.list_actions.Name = "list_actions";
        this.list_actions.Size = new System.Drawing.Size(187, 238);
        this.list_actions.TabIndex = 3;
        this.list_actions.SelectedIndexChanged += new System.EventHandler(this.bind_selected_Event);
        this.list_actions.DoubleClick += new System.EventHandler(this.pressButton);
        // 
        // groupBox1
        // 
        this.groupBox1.Controls.Add(this.textBox_DeviceGuid);
        this.groupBox1.Controls.Add(this.button_save);
        this.groupBox1.Controls.Add(this.textBox_Button);
        this.groupBox1.Controls.Add(this.textBox_Device);
        this.groupBox1.Controls.Add(this.label_button);
        this.groupBox1.Controls.Add(this.label_device);
        this.groupBox1.Location = new System.Drawing.Point(12, 425);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(402, 163);
        this.groupBox1.TabIndex = 4;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = "Binding";
        // 
        // textBox_DeviceGuid
        // 
        this.textBox_DeviceGuid.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.textBox_DeviceGuid.ForeColor = System.Drawing.Color.Green;
        this.textBox_DeviceGuid.Location = new System.Drawing.Point(10, 64);
        this.textBox_DeviceGuid.Name = "textBox_DeviceGuid";
        this.textBox_DeviceGuid.ReadOnly = true;
        this.textBox_DeviceGuid.Size = new System.Drawing.Size(298, 20);
        this.textBox_DeviceGuid.TabIndex = 5;
        // 
        // button_save
        // 
        this.button_save.Image = (System.Drawing.Image)resources.GetObject("button_save.Image");
        this.button_save.Location = new System.Drawing.Point(320, 22);
        this.button_save.Name = "button_save";
        this.button_save.Size = new System.Drawing.Size(70, 65);
        this.button_save.TabIndex = 4;
        this.button_save.Text = "Save";
        this.button_save.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
        this.button_save.UseVisualStyleBackColor = true;
        this.button_save.Click += new System.EventHandler(this.saveInfoEvent);
        // 
        // textBox_Button
        // 
        this.textBox_Button.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.textBox_Button.ForeColor = System.Drawing.Color.Green;
        this.textBox_Button.Location = new System.Drawing.Point(10, 118);
        this.textBox_Button.Name = "textBox_Button";
        this.textBox_Button.ReadOnly = true;
        this.textBox_Button.Size = new System.Drawing.Size(41, 20);
        this.textBox_Button.TabIndex = 3;
        // 
        // textBox_Device
        // 
        this.textBox_Device.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.textBox_Device.ForeColor = System.Drawing.Color.Green;
        this.textBox_Device.Location = new System.Drawing.Point(10, 38);
        this.textBox_Device.Name = "textBox_Device";
        this.textBox_Device.ReadOnly = true;
        this.textBox_Device.Size = new System.Drawing.Size(298, 20);
        this.textBox_Device.TabIndex = 2;
        // 
        // label_button
        // 
        this.label_button.AutoSize = true;
        this.label_button.Location = new System.Drawing.Point(10, 102);
        this.label_button.Name = "label_button";
        this.label_button.Size = new System.Drawing.Size(38, 13);
        this.label_button.TabIndex = 1;
        this.label_button.Text = "Button";
        // 
        // label_device
        // 
        this.label_device.AutoSize = true;
        this.label_device.Location = new System.Drawing.Point(10, 22);
        this.label_device.Name = "label_device";
        this.label_device.Size = new System.Drawing.Size(41, 13);
        this.label_device.TabIndex = 0;
        this.label_device.Text = "Device";
        // 
        // label_step_1
        // 
        this.label_step_1.AutoSize = true;
        this.label_step_1.Location = new System.Drawing.Point(12, 347);
        this.label_step_1.Name = "label_step_1";
        this.label_step_1.Size = new System.Drawing.Size(101, 13);
        this.label_step_1.TabIndex = 5;
        this.label_step_1.Text = "1. Select an output";
        // 
        // label_step_2
        // 
        this.label_step_2.AutoSize = true;
        this.label_step_2.Location = new System.Drawing.Point(12, 364);
        this.label_step_2.Name = "label_step_2";
        this.label_step_2.Size = new System.Drawing.Size(305, 13);
        this.label_step_2.TabIndex = 6;
        this.label_step_2.Text = "2. Double-click a command and press a joystick button";
        // 
        // label_step_3
        // 
        this.label_step_3.AutoSize = true;
        this.label_step_3.Location = new System.Drawing.Point(12, 381);
        this.label_step_3.Name = "label_step_3";
        this.label_step_3.Size = new System.Drawing.Size(131, 13);
        this.label_step_3.TabIndex = 7;
        this.label_step_3.Text = "3. Save to clear a binding";
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label2.Location = new System.Drawing.Point(12, 79);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(92, 17);
        this.label2.TabIndex = 8;
        this.label2.Text = "outputs";
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label3.Location = new System.Drawing.Point(228, 79);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(78, 17);
        this.label3.TabIndex = 9;
        this.label3.Text = "Commands";
        // 
        // statusBarHostProg
        // 
        this.statusBarHostProg.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stripHostProg,
            this.stripDetectedProg,
            this.stripDevCount});
        this.statusBarHostProg.Location = new System.Drawing.Point(0, 607);
        this.statusBarHostProg.Name = "statusBarHostProg";
        this.statusBarHostProg.Size = new System.Drawing.Size(431, 22);
        this.statusBarHostProg.TabIndex = 10;
        this.statusBarHostProg.Text = "statusBarHostProg";
        // 
        // stripHostProg
        // 
        this.stripHostProg.Name = "stripHostProg";
        this.stripHostProg.Size = new System.Drawing.Size(201, 17);
        this.stripHostProg.Text = "Host";
        // 
        // stripDetectedProg
        // 
        this.stripDetectedProg.Name = "stripDetectedProg";
        this.stripDetectedProg.Size = new System.Drawing.Size(40, 17);
        this.stripDetectedProg.Text = "None";
        // 
        // stripDevCount
        // 
        this.stripDevCount.DoubleClickEnabled = true;
        this.stripDevCount.Name = "stripDevCount";
        this.stripDevCount.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.stripDevCount.Size = new System.Drawing.Size(47, 17);
        this.stripDevCount.Text = "Devices";
        this.stripDevCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.stripDevCount.DoubleClick += new System.EventHandler(this.mouse_click_help);
        // 
        // label_press_button
        // 
        this.label_press_button.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label_press_button.ForeColor = System.Drawing.Color.Red;
        this.label_press_button.Location = new System.Drawing.Point(227, 403);
        this.label_press_button.Name = "label_press_button";
        this.label_press_button.Size = new System.Drawing.Size(187, 28);
        this.label_press_button.TabIndex = 11;
        // 
        // MainForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(431, 629);
        this.Controls.Add(this.label_press_button);
        this.Controls.Add(this.statusBarHostProg);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label_step_3);
        this.Controls.Add(this.label_step_2);
        this.Controls.Add(this.label_step_1);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.list_actions);
        this.Controls.Add(this.list_outputs);
        this.Controls.Add(this.button_press_stop);
        this.Controls.Add(this.button_press_start);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        this.MaximizeBox = false;
        this.Name = "MainForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Button Mapper";
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.close_event);
        this.Load += new System.EventHandler(this.MainForm_Load);
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.statusBarHostProg.ResumeLayout(false);
        this.statusBarHostProg.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

/// <summary>
/// Holds only static members and is used as shared storage for the parsed INI. The polling thread
/// reads Ini on every button event in Auto mode.
/// </summary>
internal struct ConfigStore
{
    public static IniData Ini;
    /// <summary>
    /// Under the user's roaming application data folder, with a fixed file name.
    /// </summary>
    public static string ConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\ButtonMapper2-35996B2E-788E-45CE-A9AD-25B8C86086ED.ini";
    public static IniParser.FileIniDataParser Parser = new IniParser.FileIniDataParser();
    /// <summary>
    /// Keys under [outputs]: each key is an output name and its value is the port that is sent with
    /// that output's commands.
    /// </summary>
    public static KeyDataCollection ControlKeys;
    /// <summary>
    /// Keys of the output section currently shown in list_actions.
    /// </summary>
    public static KeyDataCollection CurrentKeys;
}
