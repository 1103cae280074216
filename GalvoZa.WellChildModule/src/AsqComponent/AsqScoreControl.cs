/*
 * Shows ASQ developmental scores in a grid and lets the user enter and submit a new set. The grid
 * holds a read-only prior-results row and one editable new-scores row. OpenOn must run first: it
 * stores the session objects and builds GridTable and its grouped layout. Then, when Asq is set,
 * it uses Asq.ScoreType to choose which Asq.ScoreTable rows feed the grid and which buttons are
 * enabled. Enter Scores appends the input row, and the grid handlers check each typed score
 * through Asq.ParseValidValue and recolor the cutoff cells. Submit validates that row, copies it
 * into NewScores, commits, then reloads and rebuilds through OpenOn.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using GalvoZa.WellChildModule.Utilities;

namespace GalvoZa.WellChildModule.AsqComponent
{
    /// <summary>
    /// Control designed to make ASQ scores easily entered and viewed and provide
    /// access to the ASQ data.
    /// </summary>
    public class AsqScoreControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;

        private Button enterResultsButton;
        private UltraGrid grid;
        private Button submitScoresButton;


        /// <summary>
        /// UpdateCues calls IsWithinAsqRange on this panel, and a successful submit calls
        /// UpdateLabels on it, so it must be set before OpenOn runs with a non-null Asq.
        /// </summary>
        private AsqPanel _parentPanel;

        private RpcSession _rpc;
        private Label messageLabel;
        /// <summary>
        /// Set only by UpdateMessageAndMode from ScoreType; InitializeGridTable reads it to decide
        /// whether a prior-results row is shown.
        /// </summary>
        private bool _areResultsAvailable;
        private bool _canEnterNewData;
        private AsqSession _asqSession;
        /// <summary>
        /// PriorResults and NewScores hold references to rows of Asq.ScoreTable, not copies, so
        /// FlushData writes straight into the session's table that CommitTx sends.
        /// </summary>
        private DataRow _priorResults;
        private DataRow _newScores;
        private DataTable _gridTable;
        /// <summary>
        /// The single NEWSCORES row in GridTable; OpenOn resets it to null so AddResultsRow creates
        /// a fresh one for each rebuilt table.
        /// </summary>
        private DataRow _inputScoresRow;
        /// <summary>
        /// Starts true; Enter Scores sets it false to switch to data entry, and
        /// UpdateMessageAndMode sets it back to true on every refresh.
        /// </summary>
        private bool _isViewOrEditMode = true;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            this.enterResultsButton = new System.Windows.Forms.Button();
            this.grid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.submitScoresButton = new System.Windows.Forms.Button();
            this.messageLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // enterResultsButton
            // 
            this.enterResultsButton.Location = new System.Drawing.Point(3, 3);
            this.enterResultsButton.Name = "enterResultsButton";
            this.enterResultsButton.Size = new System.Drawing.Size(88, 23);
            this.enterResultsButton.TabIndex = 6;
            this.enterResultsButton.Text = "Enter Scores";
            this.enterResultsButton.Click += new System.EventHandler(this.enterResultsButton_Click);
            // 
            // grid
            // 
            this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.grid.DisplayLayout.Appearance = appearance1;
            this.grid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.grid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.grid.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.grid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.grid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.BackColor2 = System.Drawing.SystemColors.Control;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.BackwardDiagonal;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.grid.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
            this.grid.DisplayLayout.MaxColScrollRegions = 1;
            this.grid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.grid.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            appearance6.BackColor = System.Drawing.SystemColors.Highlight;
            appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.grid.DisplayLayout.Override.ActiveRowAppearance = appearance6;
            this.grid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.grid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            this.grid.DisplayLayout.Override.CardAreaAppearance = appearance7;
            appearance8.BorderColor = System.Drawing.Color.Silver;
            appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.grid.DisplayLayout.Override.CellAppearance = appearance8;
            this.grid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.grid.DisplayLayout.Override.CellPadding = 0;
            appearance9.BackColor = System.Drawing.SystemColors.Control;
            appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.BackwardDiagonal;
            appearance9.BorderColor = System.Drawing.SystemColors.Window;
            this.grid.DisplayLayout.Override.GroupByRowAppearance = appearance9;
            appearance10.TextHAlign = Infragistics.Win.HAlign.Left;
            this.grid.DisplayLayout.Override.HeaderAppearance = appearance10;
            this.grid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            this.grid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.XPThemed;
            appearance11.BackColor = System.Drawing.SystemColors.Window;
            appearance11.BorderColor = System.Drawing.Color.Silver;
            this.grid.DisplayLayout.Override.RowAppearance = appearance11;
            this.grid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
            this.grid.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
            this.grid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.grid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.grid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.grid.Location = new System.Drawing.Point(3, 32);
            this.grid.Name = "grid";
            this.grid.Size = new System.Drawing.Size(586, 234);
            this.grid.TabIndex = 7;
            this.grid.BeforeCellUpdate += new Infragistics.Win.UltraWinGrid.BeforeCellUpdateEventHandler(this.grid_BeforeCellUpdate_1);
            this.grid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.grid_CellChange_1);
            // 
            // submitScoresButton
            // 
            this.submitScoresButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.submitScoresButton.Location = new System.Drawing.Point(3, 272);
            this.submitScoresButton.Name = "submitScoresButton";
            this.submitScoresButton.Size = new System.Drawing.Size(88, 23);
            this.submitScoresButton.TabIndex = 8;
            this.submitScoresButton.Text = "Submit Scores";
            this.submitScoresButton.Click += new System.EventHandler(this.submitScoresButton_Click);
            // 
            // messageLabel
            // 
            this.messageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.messageLabel.Location = new System.Drawing.Point(97, 8);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(427, 17);
            this.messageLabel.TabIndex = 46;
            this.messageLabel.Text = "Message:";
            // 
            // WcmAsqScoreControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.submitScoresButton);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.enterResultsButton);
            this.Name = "WcmAsqScoreControl";
            this.Size = new System.Drawing.Size(592, 298);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Only the designer controls are created here; the grid stays empty until OpenOn binds a
        /// table.
        /// </summary>
        public AsqScoreControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Parent panel of this control
        /// </summary>
        public AsqPanel ParentPanel
        {
            get { return _parentPanel; }
            set { _parentPanel = value; }
        }

        /// <summary>
        /// RPC pipe to VistA.
        /// </summary>
        public RpcSession Rpc
        {
            get { return _rpc; }
            set { _rpc = value; }
        }

        private void UpdateCues()
        {
            // Enter Scores is offered only while viewing, when new data is allowed and the panel
            // reports the patient within range; for ScoreType "1" CanEnterNewData is false, so
            // both buttons stay disabled.
            enterResultsButton.Enabled =
                IsViewOrEditMode & CanEnterNewData & ParentPanel.IsWithinAsqRange();

            // Submit needs the opposite mode, so it becomes available only after Enter Scores has
            // cleared IsViewOrEditMode and a NewScores row exists; the non-short-circuit & always
            // calls IsWithinAsqRange, so ParentPanel must not be null.
            submitScoresButton.Enabled =
                !(IsViewOrEditMode) & CanEnterNewData & (NewScores != null) & ParentPanel.IsWithinAsqRange();
        }

        /// <summary>
        /// Are the results available.
        /// </summary>
        public bool AreResultsAvailable
        {
            get { return _areResultsAvailable; }
            set { _areResultsAvailable = value; }
        }

        /// <summary>
        /// The user can enter new test results
        /// </summary>
        public bool CanEnterNewData
        {
            get { return _canEnterNewData; }
            set { _canEnterNewData = value; }
        }

        /// <summary>
        /// Asq data and information, load this data from VistA.
        /// </summary>
        public AsqSession Asq
        {
            get { return _asqSession; }
            set { _asqSession = value; }
        }

        /// <summary>
        /// Previous test scores
        /// </summary>
        public DataRow PriorResults
        {
            get { return _priorResults; }
            set { _priorResults = value; }
        }

        /// <summary>
        /// Row that receives the new test scores
        /// </summary>
        public DataRow NewScores
        {
            get { return _newScores; }
            set { _newScores = value; }
        }

        /// <summary>
        /// Internal data set to maintain grid display
        /// </summary>
        public DataTable GridTable
        {
            get { return _gridTable; }
            set { _gridTable = value; }
        }

        /// <summary>
        /// Set all values using a pre-existing ASQ session.
        /// </summary>
        /// <param name="anAsq"></param>
        /// <param name="aSession"></param>
        public void OpenOn(AsqSession anAsq, RpcSession aSession)
        {
            // Assigned before the table is built because UpdateMessageAndMode, InitializeGridTable
            // and the validation handlers all read Asq and Rpc.
            Asq = anAsq;
            Rpc = aSession;

            // A new table on every call discards the rows of any earlier load, so a reload after
            // submitting starts from the session's fresh data.
            GridTable = new DataTable();
            InputScoresRow = null;
            // Columns added by name only are string-typed, so every value the grid shows or edits
            // is text; this first column is named after today's date and is not placed in any
            // group.
            GridTable.Columns.Add(DateTime.Now.ToShortDateString());
            GridTable.Columns[0].ReadOnly = true;
            // MODE tags each row as "RESULTS" or "NEWSCORES"; grid_BeforeCellUpdate_1 uses it to
            // block edits on the results row.
            GridTable.Columns.Add("MODE");
            GridTable.Columns.Add("ASQ TEST DATE");
            GridTable.Columns.Add("ASQ FORM (MOS)");
            GridTable.Columns.Add("COMMUNICATION");
            GridTable.Columns.Add("COMMUNICATION CUTOFF");
            GridTable.Columns.Add("GROSS MOTOR");
            GridTable.Columns.Add("GROSS MOTOR CUTOFF");
            GridTable.Columns.Add("PROBLEM SOLVING");
            GridTable.Columns.Add("PROBLEM SOLVING CUTOFF");
            GridTable.Columns.Add("FINE MOTOR");
            GridTable.Columns.Add("FINE MOTOR CUTOFF");
            GridTable.Columns.Add("SOCIAL");
            GridTable.Columns.Add("SOCIAL CUTOFF");
            // Binding creates band columns keyed by the same names, which the group setup below
            // looks up.
            grid.DataSource = GridTable;

            // Column headers are hidden and group headers shown instead, so each score group
            // displays one caption over a score column and its cutoff column.
            UltraGridBand band = grid.DisplayLayout.Bands[0];
            band.Groups.Clear();
            band.Groups.Add("DATE", "Date");
            band.Groups.Add("G0", "ASQ\n(months)");
            band.Groups.Add("G1", "Communi-\ncation");
            band.Groups.Add("G2", "Gross\nMotor");
            band.Groups.Add("G3", "Fine\nMotor");
            band.Groups.Add("G4", "Problem\nSolving");
            band.Groups.Add("G5", "Personal\nSocial");

            band.ColHeaderLines = 2;
            band.GroupHeaderLines = 2;

            band.ColHeadersVisible = false;
            band.GroupHeadersVisible = true;

            band.Groups["DATE"].Columns.Add(band.Columns["ASQ TEST DATE"]);

            band.Groups["G0"].Columns.Add(band.Columns["ASQ FORM (MOS)"]);

            band.Groups["G1"].Columns.Add(band.Columns["COMMUNICATION"]);
            band.Groups["G1"].Columns.Add(band.Columns["COMMUNICATION CUTOFF"]);
            
            band.Groups["G2"].Columns.Add(band.Columns["GROSS MOTOR"]);
            band.Groups["G2"].Columns.Add(band.Columns["GROSS MOTOR CUTOFF"]);
            
            band.Groups["G3"].Columns.Add(band.Columns["FINE MOTOR"]);
            band.Groups["G3"].Columns.Add(band.Columns["FINE MOTOR CUTOFF"]);
            
            band.Groups["G4"].Columns.Add(band.Columns["PROBLEM SOLVING"]);
            band.Groups["G4"].Columns.Add(band.Columns["PROBLEM SOLVING CUTOFF"]);
            
            band.Groups["G5"].Columns.Add(band.Columns["SOCIAL"]);
            band.Groups["G5"].Columns.Add(band.Columns["SOCIAL CUTOFF"]);

            foreach (UltraGridGroup group in band.Groups)
            {
                group.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            }

            // Every column is centred with a minimum width of 50.
            foreach (UltraGridColumn column in band.Columns)
            {
                column.MinWidth = 50;
                column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;

                // The CUTOFF test must run before the caption is overwritten with "X" below, since
                // afterwards no caption ends with that word.
                if (column.Header.Caption.EndsWith("CUTOFF"))
                {
                    column.CellActivation = Activation.NoEdit;
                    column.CellAppearance.BackColor = Color.LightGray;
                    column.CellAppearance.ForeColor = Color.Black;
                }
                column.Header.Caption = "X";
            }

            // The test date and form month are shown but not editable, with wider minimums than
            // the score columns.
            band.Columns["ASQ TEST DATE"].CellActivation = Activation.NoEdit;
            band.Columns["ASQ TEST DATE"].CellAppearance.BackColor = Color.LightGray;
            band.Columns["ASQ TEST DATE"].CellAppearance.ForeColor = Color.Black;
            band.Columns["ASQ TEST DATE"].MinWidth = 60;

            band.Columns["ASQ FORM (MOS)"].CellActivation = Activation.NoEdit;
            band.Columns["ASQ FORM (MOS)"].CellAppearance.BackColor = Color.LightGray;
            band.Columns["ASQ FORM (MOS)"].CellAppearance.ForeColor = Color.Black;
            band.Columns["ASQ FORM (MOS)"].MinWidth = 70;

            // The active row keeps a white background and black text, so selecting a row does not
            // hide the red cutoff cells.
            grid.DisplayLayout.Override.ActiveRowAppearance.BackColor = System.Drawing.Color.White;
            grid.DisplayLayout.Override.ActiveCellAppearance.BackColor = System.Drawing.Color.Empty;
            grid.DisplayLayout.Override.ActiveRowAppearance.ForeColor = System.Drawing.Color.Black;
            grid.DisplayLayout.Override.ActiveCellAppearance.ForeColor = System.Drawing.Color.Black;

            grid.Text = "ASQ Scores";
            grid.DisplayLayout.CaptionVisible = DefaultableBoolean.True;
            grid.DisplayLayout.CaptionAppearance.FontData.Bold = DefaultableBoolean.True;
            grid.DisplayLayout.CaptionAppearance.ForeColor = Color.White;
            grid.DisplayLayout.CaptionAppearance.BackColor = Color.Black;
            grid.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.Solid;
            grid.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
            grid.DisplayLayout.GroupByBox.Hidden = true;
            grid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            grid.DisplayLayout.Override.RowSizing = RowSizing.Default;
            grid.DisplayLayout.Override.HeaderStyle = HeaderStyle.Default;
            grid.DisplayLayout.Override.RowAppearance.BorderColor = Color.Black;

            // Without a session the grid keeps its empty columns and the button states are left as
            // they were.
            if (Asq == null)
            {
                return;
            }
            // Order matters: UpdateMessageAndMode sets the flags and rows that InitializeGridTable
            // and then UpdateCues depend on.
            UpdateMessageAndMode();
            InitializeGridTable();
            UpdateCues();
        }

        /// <summary>
        /// Refreshes the message and mode booleans depending on the ASQ data
        /// </summary>
        public void UpdateMessageAndMode()
        {
            string message = "";

            // Reset on each refresh so Enter Scores is offered again after a reload.
            IsViewOrEditMode = true;
            // ScoreType decides which ScoreTable rows are used: "1" takes row 0 as prior results,
            // "2" takes row 0 as the target for new scores, and "3" takes row 0 as prior and row 1
            // as new; indexing throws if the table has fewer rows than the case needs.
            switch (Asq.ScoreType)
            {
                case "0":
                    CanEnterNewData = false;
                    AreResultsAvailable = false;
                    message = "No new results can be entered and no past results are available";
                    break;

                case "1":
                    CanEnterNewData = false;
                    AreResultsAvailable = true;
                    PriorResults = Asq.ScoreTable.Rows[0];
                    NewScores = null;
                    message = "No new results can be entered but you can view past results";
                    break;

                case "2":
                    CanEnterNewData = true;
                    AreResultsAvailable = false;
                    message = "New results can be entered and no past results are available";
                    PriorResults = null;
                    NewScores = Asq.ScoreTable.Rows[0];
                    break;

                case "3":
                    CanEnterNewData = true;
                    AreResultsAvailable = true;
                    message = "New results can be entered and you can view past results";
                    PriorResults = Asq.ScoreTable.Rows[0];
                    NewScores = Asq.ScoreTable.Rows[1];
                    break;

                // Any unrecognised ScoreType clears both rows and flags, so neither button can be
                // enabled.
                default:
                    CanEnterNewData = false;
                    AreResultsAvailable = false;
                    PriorResults = null;
                    NewScores = null;
                    message = "<Unable to determine status of visit and/or results>";
                    break;
            }
            messageLabel.Text = "Message:  " + message;
        }

        private void grid_CellChange(object sender, CellEventArgs e)
        {
            Console.WriteLine(e.Cell.Value.ToString());
        }

        /// <summary>
        /// Is the ASQ panel being viewed or edited, when this is true we don't have to replace entire rows when an update is made.
        /// </summary>
        public bool IsViewOrEditMode
        {
            get { return _isViewOrEditMode; }
            set { _isViewOrEditMode = value; }
        }

        /// <summary>
        /// For each grid row and each of the five domains, compares the score with its cutoff and
        /// paints the cutoff cell. Example: score "25" with cutoff "30" gives 25 &lt;= 30, so the
        /// cell turns red with white text; a score of "35" leaves it gray with black text.
        /// </summary>
        public void UpdateCutoffColors()
        {
            foreach (UltraGridRow row in grid.Rows)
            {
                foreach (string test in new string[] { "FINE MOTOR", "GROSS MOTOR", "PROBLEM SOLVING", "SOCIAL", "COMMUNICATION" })
                {
                    string cutKey = test + " CUTOFF";
                    // ParseValidValue returns a negative number for the inputs it rejects, and
                    // such a value falls outside the 0..cutoff test below.
                    int testValue = ParseValidValue(row.Cells[test].Text);
                    // float.Parse throws on empty or non-numeric text, so every row must carry
                    // numeric cutoffs; both row kinds copy them from ScoreTable.
                    float cutoff = float.Parse(row.Cells[cutKey].Text);

                    // Scores at or below the cutoff, including a score of 0, are flagged.
                    if (testValue >= 0 & testValue <= cutoff)
                    {
                        row.Cells[cutKey].Appearance.ForeColor = Color.White;
                        row.Cells[cutKey].Appearance.BackColor2 = Color.Red;
                        row.Cells[cutKey].Appearance.BackGradientStyle = GradientStyle.BackwardDiagonal;
                        row.Cells[cutKey].Appearance.FontData.Bold = DefaultableBoolean.False;
                        row.Cells[cutKey].Appearance.BackColor = Color.Red;
                        row.Cells[cutKey].Appearance.ForeColor = Color.White; 
                        row.Cells[cutKey].Appearance.ForeColorDisabled = Color.White;
                    }
                    else
                    {
                        // Restores the gray look OpenOn gave cutoff columns, so a cell that was
                        // red turns back once the score rises above the cutoff.
                        row.Cells[cutKey].Appearance.ForeColor = Color.Black;
                        row.Cells[cutKey].Appearance.ForeColorDisabled = Color.Black;

                        row.Cells[cutKey].Appearance.FontData.Bold = DefaultableBoolean.False;
                        row.Cells[cutKey].Appearance.BackColor = Color.LightGray;
                        row.Cells[cutKey].Appearance.BackGradientStyle = GradientStyle.None;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the grid table to display the correct data for ASQ scores.
        /// 
        /// There is a rickety hierarchy of usefulness for a ScoreType and a way to display
        /// those scores in this control. 
        /// 
        ///     Associated Methods:
        ///         InitializeGridTable
        ///         AddResultsRow
        ///         UpdateCues
        /// 
        ///     States
        ///         1. Results are available
        ///             Show results row at the top of the control
        ///                 InitializeGridTable Displays the past results line
        ///                 
        ///         2. Results cannot be added
        ///             A past result cannot be added and they are not available, do not allow results to be added.
        ///                 UpdateCues Only allows modifications when CanEnterNewData is true
        ///                 
        ///         3. New results can be added
        ///             A new result can be added, no past results are available.
        /// 
        ///         4. Results are available and you can add new results
        ///             Show past results
        /// </summary>
        public void InitializeGridTable()
        {
            // Only the prior-results row is added here; the input row is appended later by
            // AddResultsRow.
            if (AreResultsAvailable == true)
            {
                DataRow newRow = GridTable.NewRow();
                DataRow src = PriorResults;

                foreach (string column in new string[] { "FINE MOTOR", "FINE MOTOR CUTOFF", "GROSS MOTOR", "GROSS MOTOR CUTOFF", "PROBLEM SOLVING", "PROBLEM SOLVING CUTOFF", "SOCIAL", "SOCIAL CUTOFF", "COMMUNICATION", "COMMUNICATION CUTOFF", "ASQ FORM (MOS)", "ASQ TEST DATE" })
                {
                    // ToString turns DBNull into an empty string, so missing prior values show as
                    // blank cells.
                    newRow[column] = src[column].ToString();
                }

                newRow["MODE"] = "RESULTS";
                GridTable.Rows.Add(newRow);
                // When called from OpenOn the table was empty, so row 0 is the results row just
                // added; it is made read-only.
                grid.Rows[0].Activation = Activation.NoEdit;

                UpdateCutoffColors();
            }

            // Clearing the active row leaves no cell selected or open for editing after the table
            // is filled.
            grid.ActiveRow = null;
        }

        /// <summary>
        /// Before updating make sure we are in data mode, Where there are valid scores can we can update the cutoff colors.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_BeforeCellUpdate(object sender, BeforeCellUpdateEventArgs e)
        {
            bool inputIsValid = false;

            try
            {
                inputIsValid = !(ParseValidValue(e.NewValue.ToString()) == -2);
            }
            catch { inputIsValid = false; }

            if (inputIsValid == false)
            {
                e.Cancel = true;
                MessageBox.Show("Score must be a multiple of 5");
                grid.ActiveCell = e.Cell;
            }

            UpdateCutoffColors();
        }
        /// <summary>
        /// Delegating to the session lets the grid handlers and the submit check share one rule;
        /// every caller here treats -2 as invalid input.
        /// </summary>
        public int ParseValidValue(string aString)
        {
            return Asq.ParseValidValue(aString);
        }

        private void enterResultsButton_Click(object sender, System.EventArgs e)
        {
            if (CanEnterNewData == true)
            {
                // AddResultsRow runs its own UpdateCues while still in view mode; the second call
                // below, after the mode change, is what disables Enter and enables Submit.
                AddResultsRow();
                IsViewOrEditMode = false;

                UpdateCues();
                UpdateCutoffColors();

                // The input row is appended after any results row, so it is the last grid row.
                grid.ActiveRow = grid.Rows[grid.Rows.Count - 1];
                // Index 4 is COMMUNICATION in table order (date-named column, MODE, test date,
                // form, then COMMUNICATION), the first score the user fills in.
                grid.ActiveCell = grid.ActiveRow.Cells[4];
                // Opening the cell for editing lets typing go straight into the first score.
                grid.PerformAction(UltraGridAction.EnterEditMode);
            }
        }

        /// <summary>
        /// Adds the input row (input data) if it does not exist yet.
        /// </summary>
        private void AddResultsRow()
        {
            // Only one input row is added to each table OpenOn builds. Pressing Enter Scores again
            // reuses it and keeps whatever was typed.
            if (InputScoresRow == null)
            {
                InputScoresRow = GridTable.NewRow();
                InputScoresRow["MODE"] = "NEWSCORES";
                // The date is stored as MM/dd/yy text, and FlushData sends this text unchanged.
                InputScoresRow["ASQ TEST DATE"] = System.DateTime.Now.ToString("MM/dd/yy");
                // Cutoffs and the form month come from NewScores so UpdateCutoffColors can parse
                // numeric cutoffs on this row; the score columns start empty.
                foreach (string key in new string[] { "FINE MOTOR CUTOFF", "GROSS MOTOR CUTOFF", "PROBLEM SOLVING CUTOFF", "SOCIAL CUTOFF", "COMMUNICATION CUTOFF", "ASQ FORM (MOS)" })
                {
                    InputScoresRow[key] = NewScores[key].ToString();
                }

                GridTable.Rows.Add(InputScoresRow);
            }

            UpdateCues();
        }

        public DataRow InputScoresRow
        {
            get { return _inputScoresRow; }
            set { _inputScoresRow = value; }
        }

        private void submitScoresButton_Click(object sender, System.EventArgs e)
        {
            if (ValidDataOrPrompt() == true)
            {
                // Disabled during the commit so a second click cannot submit the same scores
                // twice.
                submitScoresButton.Enabled = false;
                bool success = false;

                try
                {
                    // The finally block restores the cursor even if FlushData throws; the
                    // exception still reaches the caller.
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    success = FlushData();
                }
                finally
                {
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                }

                if (success == true)
                {
                    MessageBox.Show("Results successfully saved");

                    // the object which contains the AsqSession needs to reload...this is the cleanest way for now.
                    // parent AsqPanel contains an AsqSession...need to reload after committing results to the db.
                    //

                    if (Asq.LoadAsqData(Rpc) == true)
                    {
                        // StartTx runs after the reload and before OpenOn rebuilds the grid from
                        // the refreshed ScoreTable, which also clears InputScoresRow and returns
                        // to view mode.
                        Asq.StartTx(Rpc);
                        ParentPanel.UpdateLabels();
                        OpenOn(Asq, Rpc);
                    }
                    else
                    {
                        MessageBox.Show("This patient is not eligible for ASQ testing!");
                    }
                }
                else
                {
                    MessageBox.Show("Error: unable to save results.");
                    // The mode is still data entry and NewScores is still set, so UpdateCues
                    // re-enables Submit and the user can retry.
                    UpdateCues();
                }
            }
        }

        /// <summary>
        /// Cancels the update when the cell text is rejected by ParseValidValue or the row is the
        /// prior-results row; the MODE check is a second guard besides the NoEdit set on that row.
        /// </summary>
        private void grid_BeforeCellUpdate_1(object sender, BeforeCellUpdateEventArgs e)
        {
            int valueEntered = ParseValidValue(e.Cell.Text);
            // The non-short-circuit | calls ParseValidValue even for cells in the results row.
            e.Cancel = (valueEntered == -2) | (e.Cell.Row.Cells["MODE"].Text.Equals("RESULTS"));
        }

        private void grid_CellChange_1(object sender, CellEventArgs e)
        {
            // The form column is read-only, so changes there need no score check or focus move.
            if (e.Cell.Column.Key.Equals("ASQ FORM (MOS)")) return;

            string input = e.Cell.Text;
            int valueEntered = ParseValidValue(input);

            // Once a two-character score that is not -2 has been typed, focus moves on by itself.
            // After SOCIAL, the last group, focus goes to the Submit button, and the row is
            // deactivated so no edit stays open.
            if ((input.Length == 2) & (valueEntered >= -1))
            {
                if (e.Cell.Column.Key.Equals("SOCIAL"))
                {
                    grid.ActiveRow = null;
                    submitScoresButton.Select();
                }
                else
                {
                    grid.PerformAction(UltraGridAction.BelowCell);
                }
            }
            UpdateCutoffColors();
        }



        /// <summary>
        /// Shows the message and returns true only for the rejected value -2; any other value
        /// passes.
        /// </summary>
        public bool PromptBadValue(int anInteger)
        {
            if (anInteger == -2)
            {
                MessageBox.Show("Score values must be blank or a multiple of 5", "Invalid Data");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs through all values in the input row, where the bad data is encountered we simply return then
        /// </summary>
        /// <returns></returns>
        public bool ValidDataOrPrompt()
        {
            // Stops at the first bad score, so at most one message is shown; Submit is only
            // enabled after AddResultsRow, so InputScoresRow exists here. A blank cell's DBNull
            // becomes "" and is passed to ParseValidValue, which decides whether blank is
            // accepted.
            foreach (string key in new string[] { "FINE MOTOR", "GROSS MOTOR", "PROBLEM SOLVING", "SOCIAL", "COMMUNICATION" })
            {
                if (PromptBadValue(ParseValidValue(InputScoresRow[key].ToString())) == true)
                {
                    return false;
                }
            }

            return true;
        }





        /// <summary>
        /// Copies the five scores, form month and test date from the input row into NewScores, then
        /// commits; the cutoffs are not copied back. Example: " 35 " is trimmed and stored as "35",
        /// while a blank cell is stored as DBNull.
        /// </summary>
        public bool FlushData()
        {
            foreach (string key in new string[] { "FINE MOTOR", "GROSS MOTOR", "PROBLEM SOLVING", "SOCIAL", "COMMUNICATION", "ASQ FORM (MOS)", "ASQ TEST DATE" })
            {
                string testVal = InputScoresRow[key].ToString().Trim();
                if (testVal.Length == 0)
                {
                    NewScores[key] = DBNull.Value;
                    continue;
                }
                NewScores[key] = testVal;
            }

            // The commit result decides whether submitScoresButton_Click reloads the data or
            // reports an error.
            return Asq.CommitTx(Rpc);
        }
    }
}
