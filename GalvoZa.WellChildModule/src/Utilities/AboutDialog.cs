/*
 * Shows the name and version of the entry assembly, or of this assembly when there is no entry
 * assembly, above an OK button that closes the dialog.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace GalvoZa.WellChildModule.Utilities
{
    /// <summary>
    /// Names the running program and its version.
    /// </summary>
    public class AboutDialog : Form
    {
        private Label infoLabel;
        private Button okButton;

        public AboutDialog()
        {
            InitializeComponent();
            AssemblyName program = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
            infoLabel.Text = program.Name + "\nVersion " + program.Version;
        }

        private void InitializeComponent()
        {
            this.infoLabel = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.Location = new System.Drawing.Point(12, 12);
            this.infoLabel.Size = new System.Drawing.Size(300, 40);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(237, 60);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            // 
            // AboutDialog
            // 
            this.AcceptButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(324, 95);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
        }
    }
}
