/*
 * A fixed-size dialog shows a name, the assembly's version and a description. The OK button is the
 * accept button and sets DialogResult.OK.
 */
using System.Windows.Forms;

/// <summary>
/// Opened from MainForm by a double-click on "Devices:N" in the status bar.
/// </summary>
public sealed class AboutForm : Form
{
    private System.Windows.Forms.Label label_name;
    private System.Windows.Forms.Label label_version;
    private System.Windows.Forms.Label label_description;
    private System.Windows.Forms.Button button_ok;

    public AboutForm()
    {
        InitializeComponent();
        // InitializeComponent leaves this label empty, so its text is only set here.
        label_version.Text = "Version " + typeof(AboutForm).Assembly.GetName().Version;
    }

    private void InitializeComponent()
    {
        this.label_name = new System.Windows.Forms.Label();
        this.label_version = new System.Windows.Forms.Label();
        this.label_description = new System.Windows.Forms.Label();
        this.button_ok = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // label_name
        // 
        this.label_name.AutoSize = true;
        this.label_name.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label_name.Location = new System.Drawing.Point(12, 12);
        this.label_name.Name = "label_name";
        this.label_name.TabIndex = 0;
        this.label_name.Text = "Button Mapper";
        // 
        // label_version
        // 
        this.label_version.AutoSize = true;
        this.label_version.Location = new System.Drawing.Point(12, 36);
        this.label_version.Name = "label_version";
        this.label_version.TabIndex = 1;
        // 
        // label_description
        // 
        this.label_description.AutoSize = true;
        this.label_description.Location = new System.Drawing.Point(12, 58);
        this.label_description.Name = "label_description";
        this.label_description.TabIndex = 2;
        this.label_description.Text = "Maps joystick buttons to commands and sends them over UDP.";
        // 
        // button_ok
        // 
        this.button_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.button_ok.Location = new System.Drawing.Point(247, 88);
        this.button_ok.Name = "button_ok";
        this.button_ok.Size = new System.Drawing.Size(75, 23);
        this.button_ok.TabIndex = 3;
        this.button_ok.Text = "OK";
        this.button_ok.UseVisualStyleBackColor = true;
        // 
        // AboutForm
        // 
        this.AcceptButton = this.button_ok;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(334, 123);
        this.Controls.Add(this.button_ok);
        this.Controls.Add(this.label_description);
        this.Controls.Add(this.label_version);
        this.Controls.Add(this.label_name);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "AboutForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "About Button Mapper";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
