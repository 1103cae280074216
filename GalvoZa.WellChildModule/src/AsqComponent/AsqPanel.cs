/*
 * Shows one AsqSession's child and questionnaire details as caption and value labels above an
 * AsqScoreControl. Asq must be set before OpenOn or UpdateLabels, which read it without a null
 * check. OpenOn fills the labels, then hands the session and the component's Rpc to the score
 * grid.
 */
using System;
using System.Windows.Forms;

namespace GalvoZa.WellChildModule.AsqComponent
{
    /// <summary>
    /// The ASQ window's content: the child's details from the AsqSession above the score grid.
    /// </summary>
    public class AsqPanel : UserControl
    {
        private Label nameLabel;
        private Label dobLabel;
        private Label cdobLabel;
        private Label chartLabel;
        private Label momLabel;
        private Label relLabel;
        private Label phoneLabel;
        private Label addressLabel;
        private Label asqLabel;
        private Label monthLabel;
        private Label pageLabel;
        private Label nextLabel;
        private AsqScoreControl scoreControl;
        private AsqSession _asq;

        public AsqPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lays the twelve label pairs out in two columns of six: pair i goes to column i / 6 and
        /// row i % 6, so Address (i = 7) sits at x 343, y 21, with its value 90 pixels to the
        /// right.
        /// </summary>
        private void InitializeComponent()
        {
            this.nameLabel = new Label();
            this.dobLabel = new Label();
            this.cdobLabel = new Label();
            this.chartLabel = new Label();
            this.momLabel = new Label();
            this.relLabel = new Label();
            this.phoneLabel = new Label();
            this.addressLabel = new Label();
            this.asqLabel = new Label();
            this.monthLabel = new Label();
            this.pageLabel = new Label();
            this.nextLabel = new Label();
            this.scoreControl = new AsqScoreControl();
            this.SuspendLayout();
            Label[] values = { nameLabel, dobLabel, cdobLabel, chartLabel, momLabel, relLabel, phoneLabel, addressLabel, asqLabel, monthLabel, pageLabel, nextLabel };
            string[] captions = { "Name:", "DOB:", "Corrected DOB:", "Chart #:", "Mother:", "Relation:", "Phone:", "Address:", "Questionnaire:", "Month:", "Page:", "Next:" };
            for (int i = 0; i < values.Length; i++)
            {
                Label caption = new Label();
                caption.Location = new System.Drawing.Point(3 + (i / 6) * 340, 3 + (i % 6) * 18);
                caption.Size = new System.Drawing.Size(90, 16);
                caption.Text = captions[i];
                values[i].Location = new System.Drawing.Point(93 + (i / 6) * 340, 3 + (i % 6) * 18);
                values[i].Size = new System.Drawing.Size(245, 16);
                values[i].Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
                this.Controls.Add(caption);
                this.Controls.Add(values[i]);
            }
            // 
            // scoreControl
            // 
            this.scoreControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.scoreControl.Location = new System.Drawing.Point(0, 114);
            this.scoreControl.Size = new System.Drawing.Size(592, 298);
            this.scoreControl.TabIndex = 0;
            // 
            // AsqPanel
            // 
            this.Controls.Add(this.scoreControl);
            this.Name = "AsqPanel";
            this.Size = new System.Drawing.Size(592, 412);
            this.ResumeLayout(false);
        }

        public AsqSession Asq
        {
            get { return _asq; }
            set { _asq = value; }
        }

        /// <summary>
        /// Shows the session's details and opens the score grid on it.
        /// </summary>
        public void OpenOn(AsqComponent aComponent)
        {
            UpdateLabels();
            // Set before the grid opens, because its UpdateCues calls
            // ParentPanel.IsWithinAsqRange.
            scoreControl.ParentPanel = this;
            scoreControl.OpenOn(Asq, aComponent.Rpc);
        }

        public void UpdateLabels()
        {
            nameLabel.Text = Asq.PatientName;
            dobLabel.Text = Asq.Dob;
            cdobLabel.Text = Asq.Cdob;
            chartLabel.Text = Asq.Chart;
            momLabel.Text = Asq.Mom;
            relLabel.Text = Asq.Rel;
            phoneLabel.Text = Asq.Phone;
            addressLabel.Text = Asq.MailingAddress();
            asqLabel.Text = Asq.Asq;
            monthLabel.Text = Asq.Month;
            pageLabel.Text = Asq.Page;
            nextLabel.Text = Asq.Next;
        }

        /// <summary>
        /// The server sends the questionnaire details, month included, only for a child inside the
        /// ASQ age range.
        /// </summary>
        public bool IsWithinAsqRange()
        {
            return Asq != null && Asq.isValid() && Asq.Month.Length > 0;
        }
    }
}
