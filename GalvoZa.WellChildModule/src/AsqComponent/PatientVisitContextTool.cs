/*
 * A Windows Forms panel that lets a user type a chart number, look the patient up over an RPC
 * session, pick a visit in a dialog, and then open every registered component on that patient
 * inside the MDI desktop. Rpc, Mdi and WcmComponents must be set before a search, because
 * DoFindPatient passes them straight on. The shared PatientContext is replaced with a fresh one at
 * the start of each search, when no patient is found, and when a component reports "Request
 * Canceled". UpdatePatientInfo and UpdateCues then redraw the labels and the button state from it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using GalvoZa.WellChildModule.Utilities;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.Misc;

namespace GalvoZa.WellChildModule.AsqComponent
{
    public class PatientVisitContextTool : UserControl
    {
        private Button findPatientButton;
        private TextBox chartText;
        private UltraLabel infoText;
        private UltraLabel visitInfo;
        private System.ComponentModel.IContainer components;
        private bool _supportsHistoryOnlyView;
        private RpcSession _rpc;
        private PatientContext _context;
        public DesktopWindow Mdi;
        /// <summary>
        /// Each element is cast to AsqComponent in the loop after a visit is chosen, so any other
        /// element type throws InvalidCastException there.
        /// </summary>
        private ArrayList _wcmComponents = new ArrayList();

        public PatientVisitContextTool()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.findPatientButton = new Button();
            this.chartText = new TextBox();
            this.infoText = new UltraLabel();
            this.visitInfo = new UltraLabel();
            this.SuspendLayout();
            // 
            // findPatientButton
            // 
            this.findPatientButton.BackColor = System.Drawing.SystemColors.Control;
            this.findPatientButton.Location = new System.Drawing.Point(5, 27);
            this.findPatientButton.Name = "findPatientButton";
            this.findPatientButton.Size = new System.Drawing.Size(80, 23);
            this.findPatientButton.TabIndex = 23;
            this.findPatientButton.Text = "Find Patient";
            this.findPatientButton.UseVisualStyleBackColor = false;
            this.findPatientButton.Click += new EventHandler(this.findPatientButton_Click);
            // 
            // chartText
            // 
            this.chartText.BackColor = System.Drawing.SystemColors.Control;
            this.chartText.BorderStyle = BorderStyle.FixedSingle;
            this.chartText.Location = new System.Drawing.Point(5, 4);
            this.chartText.Name = "chartText";
            this.chartText.Size = new System.Drawing.Size(81, 20);
            this.chartText.TabIndex = 22;
            this.chartText.KeyPress += new KeyPressEventHandler(this.chartText_KeyPress);
            this.chartText.TextChanged += new EventHandler(this.chartText_TextChanged);
            // 
            // infoText
            // 
            this.infoText.BackColor = System.Drawing.Color.White;
            this.infoText.Location = new System.Drawing.Point(96, 7);
            this.infoText.Name = "infoText";
            this.infoText.Size = new System.Drawing.Size(169, 41);
            this.infoText.TabIndex = 28;
            this.infoText.DoubleClick += new EventHandler(this.infoText_DoubleClick);
            // 
            // visitInfo
            // 
            this.visitInfo.BackColor = System.Drawing.Color.White;
            this.visitInfo.Location = new System.Drawing.Point(272, 7);
            this.visitInfo.Name = "visitInfo";
            this.visitInfo.Size = new System.Drawing.Size(153, 41);
            this.visitInfo.TabIndex = 29;
            // 
            // PatientVisitContextTool
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.visitInfo);
            this.Controls.Add(this.infoText);
            this.Controls.Add(this.findPatientButton);
            this.Controls.Add(this.chartText);
            this.Name = "WcmPatientVisitContextTool";
            this.Size = new System.Drawing.Size(472, 56);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public RpcSession Rpc
        {
            get { return _rpc; }
            set { _rpc = value; }
        }

        public PatientContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        public bool SupportsHistoryOnlyView
        {
            get
            {
                return _supportsHistoryOnlyView;
            }
            set
            {
                _supportsHistoryOnlyView = value;
            }
        }

        public void Reset()
        {
            // UpdateCues runs while the old text is still present. Clearing a non-empty box fires
            // TextChanged, which runs UpdateCues again. If the box was already empty, no event
            // fires, but this first call already saw the empty text.
            UpdateCues();
            Context = new PatientContext();
            UpdatePatientInfo();
            this.chartText.Text = "";
            this.chartText.SelectAll();
            this.chartText.Focus();
        }

        private void infoText_DoubleClick(object sender, EventArgs e)
        {
            // force a test visit into existence
            CreateTestVisit();
        }

        /// <summary>
        /// Any text change:  the chart number, the patient name, etc.
        /// Update the 'cues' such as enable/disable findPatientButton
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chartText_TextChanged(object sender, EventArgs e)
        {
            UpdateCues();
        }

        /// <summary>
        /// Only digits count toward enabling the button. For example, "Smith" has 0 digits, so the
        /// button is disabled, and "A1" has 1 digit, so it is enabled. DoFindPatient separately
        /// requires at least 2 trimmed characters, so "1" enables the button, yet clicking it does
        /// nothing.
        /// </summary>
        private void UpdateCues()
        {
            int minSearchTextLength = 1;

            // first, make a count of the # of digits in the chart/search text
            int digitCount = 0;
            string sText = chartText.Text;
            foreach (char c in sText)
                if (Char.IsDigit(c))
                    digitCount++;

            // cue - the search button
            findPatientButton.Enabled = digitCount >= minSearchTextLength;
        }

        private void chartText_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter starts a search without the digit check the button has, so "ab" followed by
            // Enter still searches; only the length guard in DoFindPatient applies.
            if (e.KeyChar == '\r')
                DoFindPatient();
        }

        private void findPatientButton_Click(object sender, EventArgs e)
        {
            DoFindPatient();
        }

        private void DoFindPatient()
        {
            // Do the search

            // first, get the text
            string searchText = chartText.Text.Trim();
            // The check runs on the trimmed text, so "  7 " becomes "7" and the method returns
            // silently, with no message and no cursor change.
            if (searchText.Length < 2)
                return;

            // give user a hint that this will take a while ...
            Cursor = Cursors.WaitCursor;

            // A fresh context is set before the lookup, so a failed or thrown search never leaves
            // the previous patient attached.
            Context = new PatientContext();

            // FIND PATIENT
            bool bPatientSelected = false;
            try
            {
                // The button stays disabled while the RPC runs; the finally block recomputes its
                // state from the current text.
                findPatientButton.Enabled = false;

                bPatientSelected = Context.FindPatient(searchText, Rpc);

                if (bPatientSelected)
                {
                    #region Patient found, go on to select a visit

                    // visit selection & creation
                    List<Visit> visits = Context.FetchVisits(Rpc);

                    SelectVisitDialog visitDialog = new SelectVisitDialog();
                    visitDialog.Components = WcmComponents;
                    visitDialog.WcmContext = Context;
                    visitDialog.Visits = visits;
                    visitDialog.infoText.Text = PatientInfoLines();
                    if (visitDialog.ShowDialog() == DialogResult.OK)
                    {
                        // visit selected, ready to go
                        UpdatePatientInfo();
                        UpdateCues();
                        // Context is assigned before OpenOn on each pass. After a "Request
                        // Canceled" replaces Context, the remaining components in the loop receive
                        // the new empty context.
                        foreach (AsqComponent component in WcmComponents)
                        {
                            component.Context = Context;
                            // Each OpenOn failure is caught per component, so the rest still open.
                            // Only an exact, case-sensitive "Request Canceled" message resets the
                            // panel; other exceptions are shown.
                            try
                            {
                                component.OpenOn(Rpc, Mdi);
                            }
                            catch (Exception eR)
                            {
                                string exceptionMessage = eR.Message;
                                if (exceptionMessage.Equals("Request Canceled"))
                                {
                                    Context = new PatientContext();
                                    UpdatePatientInfo();
                                    UpdateCues();
                                    this.chartText.Focus();
                                }
                                else
                                {
                                    MessageBox.Show(exceptionMessage, "Unable to open " + component.Label);
                                }
                            }
                        }
                    }

                    #endregion
                }
                else
                {
                    // chart # was entered but there has been no patient name selected
                    MessageBox.Show("Please enter new chart #", "Unable to find patient");
                    // now we need to clear up the chart and name fields in this tool
                    Context = new PatientContext();
                    UpdatePatientInfo();
                    UpdateCues();
                    this.chartText.Focus();
                }
            }
            finally
            {
                // This block runs on every path, including exceptions from FindPatient or
                // FetchVisits; those exceptions still reach the caller after the cursor is
                // restored.
                UpdateCues();
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// call this when we need to update our local patient info text block
        /// </summary>
        public void UpdatePatientInfo()
        {            
            // Replacing a null Context lets the HasPatient and HasVisit calls below run without a
            // null check.
            if (Context == null)
                Context = new PatientContext();

            infoText.Text = Context.HasPatient() ? PatientInfoLines() : "[ No patient selected ]";
            visitInfo.Text = Context.HasVisit() ? VisitInfoLines() : "[ No visit selected ]";            
        }

        /// <summary>
        /// multiline patient string
        /// </summary>
        /// <returns></returns>
        protected string PatientInfoLines()
        {
            if (Context == null)
                return "";

            // Produces three lines, for example "name", then "sex  DOB: dob", then "MOTHER: mom",
            // joined with "\n".
            StringBuilder s = new StringBuilder();
            s.Append(Context.PatientName);
            s.Append("\n");
            s.Append(Context.Sex);
            s.Append("  DOB: " + Context.Dob);
            s.Append("\n");
            s.Append("MOTHER: ");
            s.Append(Context.Mom);
            return s.ToString();
        }

        /// <summary>
        /// multiline visit info
        /// </summary>
        /// <returns></returns>
        protected string VisitInfoLines()
        {
            if (Context == null)
                return "";

            StringBuilder s = new StringBuilder();
            // Context.Visit is dereferenced without a check. Within this class, the method is
            // reached from UpdatePatientInfo only after HasVisit() returns true. The result ends
            // with a trailing newline.
            s.Append("Clinic: " + Context.Visit.Clinic);
            s.Append("\n");
            s.Append("Date: " + Context.Visit.TimeStamp);
            s.Append("\n");
            return s.ToString();
        }

        private void CreateTestVisit()
        {
            // The typed chart text is sent with ";1" appended, so "12345" is sent as "12345;1",
            // and whatever string the RPC returns is shown as is.
            MessageBox.Show(Rpc.TransmitRPC("VEN WCM TEST VISIT", chartText.Text + ";1", "VEN RPC"));
        }

        #region Properties

        /// <summary>
        /// The setter replaces the whole list; the visit dialog and the opening loop both read
        /// whichever list is current when a search runs.
        /// </summary>
        public ArrayList WcmComponents
        {
            get { return _wcmComponents; }
            set { _wcmComponents = value; }
        }

        #endregion
    }
}
