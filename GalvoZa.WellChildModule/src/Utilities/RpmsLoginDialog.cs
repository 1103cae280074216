/*
 * Collects the server, port and two codes, filling in server and port from LocalConfiguration. The
 * OK click puts the trimmed server and port back into that configuration, which keeps them only in
 * memory until its Write is called. The connection itself is made later, when the caller calls
 * BrokerInfo.
 */
using System;
using System.Windows.Forms;
using GalvoZa.BMXNet;

namespace GalvoZa.WellChildModule.Utilities
{
    /// <summary>
    /// Asks for the RPMS server, port, access code and verify code. Server and port come from the
    /// configuration and go back into it on OK.
    /// </summary>
    public class RpmsLoginDialog : Form
    {
        private Label serverLabel;
        private Label portLabel;
        private Label accessLabel;
        private Label verifyLabel;
        private TextBox serverText;
        private TextBox portText;
        private TextBox accessText;
        private TextBox verifyText;
        private Button okButton;
        private Button cancelButton;
        private LocalConfiguration _config;
        private BMXNetConnectInfo _brokerInfo;

        public RpmsLoginDialog(LocalConfiguration aConfig)
        {
            InitializeComponent();
            _config = aConfig;
            serverText.Text = aConfig.Get("Server", "");
            portText.Text = aConfig.Get("Port", "");
        }

        private void InitializeComponent()
        {
            this.serverLabel = new Label();
            this.portLabel = new Label();
            this.accessLabel = new Label();
            this.verifyLabel = new Label();
            this.serverText = new TextBox();
            this.portText = new TextBox();
            this.accessText = new TextBox();
            this.verifyText = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            Label[] labels = { serverLabel, portLabel, accessLabel, verifyLabel };
            TextBox[] texts = { serverText, portText, accessText, verifyText };
            string[] captions = { "Server:", "Port:", "Access Code:", "Verify Code:" };
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].Location = new System.Drawing.Point(12, 15 + i * 28);
                labels[i].Size = new System.Drawing.Size(80, 20);
                labels[i].Text = captions[i];
                texts[i].Location = new System.Drawing.Point(95, 12 + i * 28);
                texts[i].Size = new System.Drawing.Size(170, 20);
                texts[i].TabIndex = i;
                this.Controls.Add(labels[i]);
                this.Controls.Add(texts[i]);
            }
            this.accessText.PasswordChar = '*';
            this.verifyText.PasswordChar = '*';
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(109, 128);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(190, 128);
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            // 
            // RpmsLoginDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(280, 163);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "RPMS Login";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // This runs before the dialog closes with OK, so the values are kept even if the
            // sign-in then fails.
            _config.Put("Server", serverText.Text.Trim());
            _config.Put("Port", portText.Text.Trim());
        }

        /// <summary>
        /// The connection signed in with the typed values, made on the first call; a refusal throws
        /// BMXNetException.
        /// </summary>
        public BMXNetConnectInfo BrokerInfo()
        {
            // Later calls return the first connection even if the fields have changed. A failed
            // attempt leaves the field null, so the next call tries again.
            if (_brokerInfo == null)
            {
                int port;
                if (!Int32.TryParse(portText.Text.Trim(), out port))
                    throw new BMXNetException("The port must be a number.");
                BMXNetConnectInfo info = new BMXNetConnectInfo();
                // The codes are passed as typed, without trimming.
                info.Connect(serverText.Text.Trim(), port, accessText.Text, verifyText.Text);
                _brokerInfo = info;
            }
            return _brokerInfo;
        }
    }
}
