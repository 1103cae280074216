/*
 * Runs a Windows Forms window that lets a logged-in user pick one of several knowledge-base
 * editors, load its data from RPMS over an RpcSession into one grid, edit it and save it back. The
 * Load handler does its work in order: it reads local settings, builds the editor list, logs in,
 * asks for an editor, builds the toolbar and fills the grid. The active editor, the session and
 * the dirty flag are shared by the menu, toolbar and grid handlers. UpdateCues recomputes whether
 * Save and Refresh are enabled after edits, saves and reloads. Closing or switching editors goes
 * through CloseEditor, which first offers to save pending changes.
 */
namespace GalvoZa.WellChildModule.KbEditor
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using System.Reflection;
	using System.Diagnostics;
	using Infragistics.Win;
	using Infragistics.Win.UltraWinGrid;
	using Infragistics.Win.UltraWinToolbars;

	using GalvoZa.BMXNet;

	using GalvoZa.WellChildModule.Utilities;
	using GalvoZa.WellChildModule.KbEditor.Editors;

	/// <summary>
	/// Main form and application entry point; it owns the grid, the menus, the Primary toolbar and
	/// the current editor, and hands itself to the editor as MainWindow before each reload.
	/// </summary>
	public class DesktopWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
		/// <summary>
		/// The grid each editor fills through UpdateGrid; filtering and group-by are toggled on it
		/// from both the View menu and the toolbar.
		/// </summary>
		private Infragistics.Win.UltraWinGrid.UltraGrid kbGrid;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form1_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form1_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form1_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form1_Toolbars_Dock_Area_Bottom;
        /// <summary>
        /// Holds the Primary toolbar built in SetupToolBar; tools are later found by key through
        /// its Toolbars["Primary"] collection.
        /// </summary>
        public Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarManager;
        private System.Windows.Forms.MenuItem showFilterMenu;
        private System.Windows.Forms.MenuItem showGroupByMenu;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem viewMenu;
        private System.Windows.Forms.MenuItem changeEditorMenuItem;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Only builds the controls; configuration, login and editor choice happen in Form1_Load
		/// once the form loads.
		/// </summary>
		public DesktopWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The toolbar manager was created with this container, so disposing the container
			// releases it too.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DesktopWindow));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.changeEditorMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.viewMenu = new System.Windows.Forms.MenuItem();
            this.showFilterMenu = new System.Windows.Forms.MenuItem();
            this.showGroupByMenu = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.kbGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.toolbarManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._Form1_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._Form1_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._Form1_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._Form1_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.kbGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarManager)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.viewMenu,
            this.menuItem2});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem5,
            this.menuItem7,
            this.menuItem4,
            this.changeEditorMenuItem,
            this.menuItem10,
            this.menuItem3});
            this.menuItem1.Text = "RPMS";
            this.menuItem1.Popup += new System.EventHandler(this.menuItem5_Popup);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 0;
            this.menuItem5.Text = "Save";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 1;
            this.menuItem7.Text = "Refresh";
            this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 2;
            this.menuItem4.Text = "-";
            // 
            // changeEditorMenuItem
            // 
            this.changeEditorMenuItem.Index = 3;
            this.changeEditorMenuItem.Text = "Change Editor...";
            this.changeEditorMenuItem.Click += new System.EventHandler(this.changeEditorMenuItem_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 4;
            this.menuItem10.Text = "-";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 5;
            this.menuItem3.Text = "E&xit";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // viewMenu
            // 
            this.viewMenu.Index = 1;
            this.viewMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.showFilterMenu,
            this.showGroupByMenu});
            this.viewMenu.Text = "View";
            // 
            // showFilterMenu
            // 
            this.showFilterMenu.Index = 0;
            this.showFilterMenu.Text = "Show Filter";
            this.showFilterMenu.Click += new System.EventHandler(this.showFilterMenu_Click);
            // 
            // showGroupByMenu
            // 
            this.showGroupByMenu.Index = 1;
            this.showGroupByMenu.Text = "Show Group By";
            this.showGroupByMenu.Click += new System.EventHandler(this.showGroupByMenu_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 2;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem9});
            this.menuItem2.Text = "Help";
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 0;
            this.menuItem9.Text = "About...";
            this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
            // 
            // kbGrid
            // 
            this.kbGrid.DisplayLayout.GroupByBox.Hidden = true;
            this.kbGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.kbGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this.kbGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.CellSelect;
            this.kbGrid.DisplayLayout.Override.CellPadding = 0;
            this.kbGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.kbGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.kbGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.kbGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.kbGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kbGrid.ExitEditModeOnLeave = false;
            this.kbGrid.Location = new System.Drawing.Point(0, 0);
            this.kbGrid.Name = "kbGrid";
            this.kbGrid.Size = new System.Drawing.Size(936, 545);
            this.kbGrid.TabIndex = 0;
            this.kbGrid.AfterExitEditMode += new System.EventHandler(this.kbGrid_AfterExitEditMode);
            this.kbGrid.AfterRowUpdate += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.kbGrid_AfterRowUpdate);
            this.kbGrid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.kbGrid_CellChange);
            this.kbGrid.AfterCellUpdate += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.kbGrid_AfterCellUpdate);
            // 
            // toolbarManager
            // 
            this.toolbarManager.DesignerFlags = 1;
            this.toolbarManager.DockWithinContainer = this;
            this.toolbarManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.toolbarManager_ToolClick);
            this.toolbarManager.ToolValueChanged += new Infragistics.Win.UltraWinToolbars.ToolEventHandler(this.toolbarManager_ToolValueChanged);
            // 
            // _Form1_Toolbars_Dock_Area_Left
            // 
            this._Form1_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._Form1_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
            this._Form1_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._Form1_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Form1_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 0);
            this._Form1_Toolbars_Dock_Area_Left.Name = "_Form1_Toolbars_Dock_Area_Left";
            this._Form1_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 545);
            this._Form1_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarManager;
            // 
            // _Form1_Toolbars_Dock_Area_Right
            // 
            this._Form1_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._Form1_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
            this._Form1_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._Form1_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Form1_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(936, 0);
            this._Form1_Toolbars_Dock_Area_Right.Name = "_Form1_Toolbars_Dock_Area_Right";
            this._Form1_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 545);
            this._Form1_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarManager;
            // 
            // _Form1_Toolbars_Dock_Area_Top
            // 
            this._Form1_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._Form1_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
            this._Form1_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._Form1_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Form1_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._Form1_Toolbars_Dock_Area_Top.Name = "_Form1_Toolbars_Dock_Area_Top";
            this._Form1_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(936, 0);
            this._Form1_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarManager;
            // 
            // _Form1_Toolbars_Dock_Area_Bottom
            // 
            this._Form1_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._Form1_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
            this._Form1_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._Form1_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Form1_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 545);
            this._Form1_Toolbars_Dock_Area_Bottom.Name = "_Form1_Toolbars_Dock_Area_Bottom";
            this._Form1_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(936, 0);
            this._Form1_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarManager;
            // 
            // DesktopWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(936, 545);
            this.Controls.Add(this.kbGrid);
            this.Controls.Add(this._Form1_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._Form1_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._Form1_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._Form1_Toolbars_Dock_Area_Bottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "PCC+ Knowledgebase + Well Child Patient Education";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.kbGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarManager)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop on the STA thread that Windows Forms requires; closing this
			// form ends the application.
			Application.Run(new DesktopWindow());
		}
        #region ApplicationState

        /// <summary>
        /// Asks the active editor to write its changes through the session and shows a wait cursor
        /// only while that call runs; a true result clears IsDirty. Either way Save and Refresh are
        /// recomputed afterwards, so after a failed save they stay enabled while the editor still
        /// reports changes.
        /// </summary>
        public void SaveChanges()
        {
            if (activeEditor != null)
            {
                this.Cursor = Cursors.WaitCursor;
                bool aResult = false;
                try
                {
                    aResult = activeEditor.SaveChanges(session);
                }
                finally{
                    this.Cursor = Cursors.Default;
                }
                if (aResult)
                {
                    IsDirty = false;
                    MessageBox.Show("Successfully saved changes.");
                }
                else
                {
                    MessageBox.Show("Unable to save changes.");
                }
            }
            UpdateCues();
        }
        /// <summary>
        /// Returns the live list, so anything added to it is offered by SelectEditor.
        /// </summary>
        public ArrayList Editors() { return _editors; }
        #endregion
        #region Startup
        /// <summary>
        /// Stays null until login succeeds in Form1_Load; each editor load and save is passed this
        /// session.
        /// </summary>
        GalvoZa.WellChildModule.Utilities.RpcSession session = null;
        GalvoZa.WellChildModule.Utilities.LocalConfiguration _config;
        /// <summary>
        /// Starts as a NoEditor placeholder and is set back to NoEditor when an editor is closed or
        /// its data can't be read.
        /// </summary>
        KbEditor.Editors.Editor activeEditor;
        private bool _showFilter;
        private bool _showGroupBy;
        /// <summary>
        /// Cleared on every reload and every successful save; UpdateCues combines it with the
        /// editor's own HasChanges.
        /// </summary>
        private bool _isDirty;
		private ArrayList _editors = new ArrayList();

        /// <summary>
        /// Order matters here: the login dialog reads Config, SelectEditor needs the filled editor
        /// list, and SetupToolBar must run before RefreshGrid because RefreshGrid's UpdateCues
        /// looks tools up on the Primary toolbar. Cancelling the login, a failed connection, a
        /// BMXNet error or cancelling the editor choice each closes the form and returns.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
            #region Configuration Handling
            Config = new LocalConfiguration(); 
            // The settings file lives at <ApplicationData>\GalvoZa\WellChildModule\PCC+KB.xml.
            // CreateDirectory leaves an existing folder as it is.
            string aPath = Path.Combine(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GalvoZa"), "WellChildModule");
            Directory.CreateDirectory(aPath); 
            Config.Read(Path.Combine(aPath, "PCC+KB.xml"));
            #endregion
            // Placeholder so activeEditor has a value before any editor is chosen.
            activeEditor = new NoEditor();
            #region Editors List
            this.Editors().Add(new PatientEducationTopicsEditor());
            this.Editors().Add(new AutismScreeningQuestionsEditor());
            this.Editors().Add(new DevelopmentScreeningQuestionsEditor());
            this.Editors().Add(new PeriodicExamsEditor());
            #endregion
            RpmsLoginDialog aLogin = new RpmsLoginDialog(Config);
            if (aLogin.ShowDialog() == DialogResult.Cancel)
            {
                Close();
                return;
            }
            try
            {
                BMXNetConnectInfo aConn = aLogin.BrokerInfo();
                if (!aConn.Connected)
                {
                    Close();
                    return;
                }
                session = new RpcSession();
                // The session takes over the connection that the login dialog already
                // authenticated.
                session.AuthenticatedConnectionInfo(aConn);
            }
            catch (BMXNetException ex){
                MessageBox.Show(ex.Message);
                Close();
                return;
            }
			// SelectEditor returns null when its dialog is cancelled.
			if ((activeEditor = SelectEditor()) == null)
			{
				Close();
				return;
			}
            SetupToolBar();
            RefreshGrid();
            UpdateTitle();
        }
        /// <summary>
        /// For an editor titled Topics the caption becomes "PCC+KB  Topics", with two spaces.
        /// </summary>
        protected void UpdateTitle(){ this.Text = "PCC+KB  " + activeEditor.Title; }
        public LocalConfiguration Config{
            get { return _config; }
            set { _config = value; }
        }
        /// <summary>
        /// True only while Alt is held at the moment of the call; RefreshGrid uses it to skip
        /// reloading.
        /// </summary>
        private bool IsAlt()
        {
            return ((Control.ModifierKeys & Keys.Alt) == Keys.Alt);
        }
        /// <summary>
        /// Preselects the editor whose Title equals the saved LastEditor value and falls back to
        /// NoEditor when none matches; if several match, the later one in the list wins. On OK it
        /// writes the choice and the AutoOpen flag to the settings file before returning the
        /// editor. Any other result returns null, which callers treat as a reason to close.
        /// </summary>
        public KbEditor.Editors.Editor SelectEditor()
        {
            KbEditor.Editors.Editor aSelectedEditor = new NoEditor();
            foreach (KbEditor.Editors.Editor aEditor in this.Editors())
            {
                if (aEditor.Title.Equals(Config.Get("LastEditor", ""))) { aSelectedEditor = aEditor; }
            }
            EditorSelectionDialog aDialog = new EditorSelectionDialog();
            aDialog.Editors = this.Editors();
            aDialog.Editor = aSelectedEditor;
            if (aDialog.ShowDialog() == DialogResult.OK)
            {
                Config.Put("LastEditor", aDialog.Editor.Title);
                Config.Put("AutoEditor", aDialog.Editor.Title);
                Config.Put("AutoOpen", aDialog.AutoOpen);
                Config.Write();
                return aDialog.Editor;
            }
            else { return null; }
        }
        private void menuItem5_Click(object sender, System.EventArgs e)
        {
            SaveChanges();
        }
        private void menuItem7_Click(object sender, System.EventArgs e)
        {
            CancelChanges();
        }
        /// <summary>
        /// Reloads only when the editor reports changes and the user confirms; with no changes
        /// nothing happens, not even a reload.
        /// </summary>
        public void CancelChanges()
        {
            if (activeEditor.HasChanges())
            {
                if (MessageBox.Show("Is it OK to discard your changes?", "Cancel Changes", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    RefreshGrid();
                }
            }
        }
        /// <summary>
        /// Clears IsDirty, reloads the active editor's data through the session and lets the editor
        /// rebuild the grid, then reapplies the shared grid layout and turns filtering and group-by
        /// off. Holding Alt skips the reload and UpdateGrid, so only the layout is reapplied to
        /// whatever the grid already shows.
        /// </summary>
        public void RefreshGrid()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                IsDirty = false;
                // Editors get a reference back to this window before they load.
                activeEditor.MainWindow = this;
                if (!IsAlt())
                {
                    activeEditor.RefreshData(session);
                    // If the editor could not read its data, the message is shown and NoEditor
                    // replaces it, so NoEditor then fills the grid.
                    if (!activeEditor.HasData) { MessageBox.Show(activeEditor.DataIssueMessage, "Unable to Access Data");
                        activeEditor = new NoEditor();
                    }
                    activeEditor.UpdateGrid(this.kbGrid);
                }
                this.kbGrid.DisplayLayout.CaptionVisible  = DefaultableBoolean.False;
                this.kbGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
                this.kbGrid.DisplayLayout.Override.RowAlternateAppearance.BackColor = Color.LightGray;
                this.kbGrid.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
                // Filtering starts off on both the first band and the layout default; the Filter
                // toggles later set both again.
                this.kbGrid.DisplayLayout.Bands[0].Override.AllowRowFiltering = DefaultableBoolean.False;
                this.kbGrid.DisplayLayout.Override.AllowRowFiltering = DefaultableBoolean.False;
                this.kbGrid.DisplayLayout.Override.SpecialRowSeparator = SpecialRowSeparator.FixedRows;
                this.kbGrid.DisplayLayout.Override.SpecialRowSeparatorAppearance.BackColor = Color.DimGray;
                this.kbGrid.DisplayLayout.GroupByBox.Hidden = true;
                // Only the flags are reset here; ResetTools and the toggle handlers are what sync
                // the menu checks and toolbar buttons.
                ShowFilter = false;
                ShowGroupBy = false;
                UpdateCues();
            }
            finally {
                this.Cursor = Cursors.Default;
            }
        }
        public bool ShowFilter{
            get { return _showFilter; }
            set { _showFilter = value; }
        }
        public bool IsDirty{
            get { return _isDirty;}
            set { _isDirty = value;}
        }
        public bool ShowGroupBy{
            get { return _showGroupBy; }
            set { _showGroupBy = value; }
        }
        #endregion
        #region Shutdown
        /// <summary>
        /// Returns false when the user picks Cancel or the save fails. Yes (save) and No (discard)
        /// both replace the active editor with NoEditor.
        /// </summary>
        public bool CloseEditor(){
            // With no pending changes the editor is dropped without asking.
            if (activeEditor.HasChanges())
            {
                DialogResult aResult = MessageBox.Show("Do you want to save the changes?", "Closing Editor",MessageBoxButtons.YesNoCancel);
                if (aResult == DialogResult.Yes)
                {
                    try
                    {
                        this.Cursor = Cursors.WaitCursor;
                        // SaveChanges does not return its result, so success is judged by whether
                        // the editor still reports changes afterwards.
                        SaveChanges();
                    }
                    finally
                    {
                        UpdateCues();
                        this.Cursor = Cursors.Default;
                    }
                    if (activeEditor.HasChanges())
                    {
                        return false;
                    }
                    activeEditor = new NoEditor();
                    return true;
                }
                else if (aResult == DialogResult.Cancel)
                {
                    return false;
                }
                // No: the pending changes are discarded just by dropping the editor.
                activeEditor = new NoEditor();
                return true;
            }
            activeEditor = new NoEditor();
            return true;
        }
        /// <summary>
        /// If closing the editor throws, the error is shown and the form stays open.
        /// </summary>
        public void CloseApplication()
        {
            try
            {
                // Close runs only when the editor was closed; Cancel or a failed save leaves the
                // window open.
                if (CloseEditor()){
                    Close();
                }
            }
            catch(Exception ex){
                Console.WriteLine(ex.StackTrace);
                MessageBox.Show(ex.Message);
            }
        }
        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            CloseApplication();
        }
        #endregion
        #region UI Support

        /// <summary>
        /// Wired to the RPMS menu's Popup, so each time that menu opens, Save is enabled only if
        /// the editor has changes.
        /// </summary>
        private void menuItem5_Popup(object sender, System.EventArgs e)
        {
            menuItem5.Enabled = activeEditor.HasChanges();
        }
        /// <summary>
        /// Sets a state button's check by key and ignores a missing key; the tool must be a
        /// StateButtonTool, as Filter and Group By are.
        /// </summary>
        public void CheckTool(string aName, bool isChecked)
        {
            if (this.toolbarManager.Toolbars["Primary"].Tools.Exists(aName))
            {
                (this.toolbarManager.Toolbars["Primary"].Tools[aName] as StateButtonTool).Checked = isChecked;
            }
        }
        /// <summary>
        /// False when no tool with that key exists on the Primary toolbar.
        /// </summary>
        public bool isToolChecked(string aName){
            return ((this.toolbarManager.Toolbars["Primary"].Tools.Exists(aName)) && 
                (this.toolbarManager.Toolbars["Primary"].Tools[aName] as StateButtonTool).Checked);
        }
        /// <summary>
        /// Invalidating the tool's UI element, once it has been drawn, repaints it in its new
        /// enabled state.
        /// </summary>
        public void EnabledTool(string aName, bool enabled)
        {
            if (this.toolbarManager.Toolbars["Primary"].Tools.Exists(aName))
            {
                this.toolbarManager.Toolbars["Primary"].Tools[aName].SharedProps.Enabled = enabled;
                if (this.toolbarManager.Toolbars["Primary"].Tools[aName].UIElement != null)
                {
                    this.toolbarManager.Toolbars["Primary"].Tools[aName].UIElement.Invalidate(false);
                }
            }
        }
        /// <summary>
        /// Builds the manifest resource name from the calling assembly's name plus the path with
        /// backslashes turned into dots; for example Icons\check.png becomes
        /// AssemblyName.Icons.check.png.
        /// </summary>
        public Image ExtractEmbeddedImage(string aPath)
        {
            string aName = Assembly.GetCallingAssembly().GetName().Name + "." + aPath.Replace('\\','.');
            return Image.FromStream(Assembly.GetCallingAssembly().GetManifestResourceStream(aName));
        }

		/// <summary>
		/// Creates the Primary toolbar as the main menu bar, registers each tool once on the
		/// manager, then places instances on the toolbar by key. ToolClick, UpdateCues and
		/// CheckTool look tools up by these same keys, so a renamed key must be renamed in each of
		/// them.
		/// </summary>
		protected virtual void SetupToolBar(){
            this.toolbarManager.Style = ToolbarStyle.OfficeXP;
            this.toolbarManager.LockToolbars = true;
            this.toolbarManager.UseLargeImagesOnMenu = true;
            this.toolbarManager.UseLargeImagesOnToolbar = true;
            this.toolbarManager.ToolbarSettings.Appearance.BackColor = Color.White;
            this.toolbarManager.ToolbarSettings.Appearance.BackColor2 = Color.White;
            this.toolbarManager.ToolbarSettings.Appearance.BackGradientStyle = GradientStyle.Vertical;
            this.toolbarManager.Appearance.BackColor = Color.White;
            this.toolbarManager.Appearance.BackColor2 = Color.White;
            this.toolbarManager.DockAreaAppearance.BackColor = Color.White;
            this.toolbarManager.DockAreaAppearance.BackColor2 = Color.White;
            UltraToolbar aToolBar = this.toolbarManager.Toolbars.AddToolbar("Primary");
            aToolBar.IsMainMenuBar = true;
            aToolBar.Visible = true;
            aToolBar.DockedPosition = DockedPosition.Top;
            aToolBar.Settings.GrabHandleStyle = GrabHandleStyle.None;
            aToolBar.Settings.CaptionPlacement = TextPlacement.BelowImage;
            ButtonTool tool = new ButtonTool("SaveChanges");
            tool.SharedProps.Caption = "Save";
            tool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage(@"Icons\check.png");
            tool.SharedProps.ToolTipText = "Save Changes";
            this.toolbarManager.Tools.Add(tool);
            tool = new ButtonTool("Refresh");
            tool.SharedProps.Caption = "Refresh";
            tool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage(@"Icons\refresh.png");
            tool.SharedProps.ToolTipText = "Refresh data from RPMS";
            this.toolbarManager.Tools.Add(tool);
            tool = new ButtonTool("Exit");
            tool.SharedProps.Caption = "Exit";
            tool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage(@"Icons\error.png");
            tool.SharedProps.ToolTipText = "Exit Application";
            this.toolbarManager.Tools.Add(tool);
            tool = new ButtonTool("About");
            tool.SharedProps.Caption = "About";
            tool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage(@"Icons\about.png");
            tool.SharedProps.ToolTipText = "About and Help";
            this.toolbarManager.Tools.Add(tool);
            StateButtonTool stateButton = new StateButtonTool("Filter");
            stateButton.SharedProps.Caption = "Filter";
            stateButton.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage(@"Icons\funnel.png");
            stateButton.SharedProps.ToolTipText = "Toggle Filter Fature";
            this.toolbarManager.Tools.Add(stateButton);
            stateButton = new StateButtonTool("Group By");
            stateButton.SharedProps.Caption = "Group By";
            stateButton.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage(@"Icons\elements1.png");
            stateButton.SharedProps.ToolTipText = "Toggle Group-By Feature";
            this.toolbarManager.Tools.Add(stateButton);
            // A zero-width label with Spring set stretches to fill the row, pushing About to the
            // far end.
            LabelTool spacer = new LabelTool("LeftRightSpacer");
            spacer.SharedProps.Width = 0;
            spacer.InstanceProps.Caption = "";
            spacer.SharedProps.Spring = true;
            this.toolbarManager.Tools.Add(spacer);
            // IsFirstInGroup starts a separate group at Save and another at Filter.
            aToolBar.Tools.AddTool("SaveChanges").InstanceProps.IsFirstInGroup = true;
            aToolBar.Tools.AddTool("Refresh");
            aToolBar.Tools.AddTool("Exit");
            aToolBar.Tools.AddTool("Filter").InstanceProps.IsFirstInGroup = true;
            aToolBar.Tools.AddTool("Group By");
            aToolBar.Tools.AddTool("LeftRightSpacer");
            aToolBar.Tools.AddTool("About");
            aToolBar.Settings.CaptionPlacement = TextPlacement.BelowImage;
            aToolBar.Settings.ToolDisplayStyle = ToolDisplayStyle.ImageAndText;
		}

        /// <summary>
        /// Dispatches by tool key. The Filter and Group By branches read the state button's current
        /// check and copy it to the flag, the View menu check and the grid.
        /// </summary>
        private void toolbarManager_ToolClick(object sender, ToolClickEventArgs e)
        {
            if (e.Tool.Key.Equals("SaveChanges")) {
                SaveChanges();
                return;
            }
            if (e.Tool.Key.Equals("Refresh")) 
            {
                CancelChanges();
                return;
            }
            if (e.Tool.Key.Equals("Exit"))
            {
                CloseApplication();
                return;
            }
            if (e.Tool.Key.Equals("About"))
            {
                About();
                return;
            }
            if (e.Tool.Key.Equals("Filter"))
            {
                ShowFilter = isToolChecked("Filter");
                showFilterMenu.Checked = ShowFilter;
                // Row filtering is set on both the first band and the layout-wide override so the
                // two stay the same.
                kbGrid.DisplayLayout.Bands[0].Override.AllowRowFiltering = (ShowFilter ? DefaultableBoolean.True : DefaultableBoolean.False);
                kbGrid.DisplayLayout.Override.AllowRowFiltering = (ShowFilter ? DefaultableBoolean.True : DefaultableBoolean.False);
            }
            if (e.Tool.Key.Equals("Group By"))
            {
                ShowGroupBy = isToolChecked("Group By");
                showGroupByMenu.Checked = ShowGroupBy;
                kbGrid.DisplayLayout.GroupByBox.Hidden = !ShowGroupBy;
            }
        }

        #endregion
        /// <summary>
        /// Recomputes Save and Refresh after a row is committed; the cell-update and exit-edit
        /// handlers do the same.
        /// </summary>
        private void kbGrid_AfterRowUpdate(object sender, RowEventArgs e)
        {
            UpdateCues();
        }

        /// <summary>
        /// Save and Refresh are enabled together whenever the window is marked dirty or the editor
        /// reports changes; the non-short-circuit | calls HasChanges even when IsDirty is already
        /// true.
        /// </summary>
        public void UpdateCues(){
            bool canWrite = IsDirty | activeEditor.HasChanges();
            EnabledTool("SaveChanges", canWrite);
            EnabledTool("Refresh", canWrite);
        }

        private void kbGrid_AfterCellUpdate(object sender, CellEventArgs e)
        {
            UpdateCues();
        }

        private void kbGrid_AfterExitEditMode(object sender, System.EventArgs e)
        {
            UpdateCues();
        }

        /// <summary>
        /// Flips the flag, then copies it to the menu check, the toolbar button and both filtering
        /// overrides so all four stay in step.
        /// </summary>
        private void showFilterMenu_Click(object sender, System.EventArgs e)
        {
            ShowFilter = !ShowFilter;
            showFilterMenu.Checked = ShowFilter;
            CheckTool("Filter", ShowFilter);
            this.kbGrid.DisplayLayout.Bands[0].Override.AllowRowFiltering = (ShowFilter ? DefaultableBoolean.True : DefaultableBoolean.False);
            this.kbGrid.DisplayLayout.Override.AllowRowFiltering = (ShowFilter ? DefaultableBoolean.True : DefaultableBoolean.False);
        }

        private void showGroupByMenu_Click(object sender, System.EventArgs e)
        {
            ShowGroupBy = !ShowGroupBy;
            showGroupByMenu.Checked = ShowGroupBy;
            CheckTool("Group By", ShowGroupBy);
            this.kbGrid.DisplayLayout.GroupByBox.Hidden = !ShowGroupBy;
        }
        /// <summary>
        /// Sets both flags to true and then calls each toggle handler once, so both end false with
        /// menus, buttons and grid in step. For example, ShowFilter becomes true, then
        /// showFilterMenu_Click flips it to false, unchecks the menu and the button and turns row
        /// filtering off.
        /// </summary>
        public void ResetTools(){
            ShowGroupBy = true;
            ShowFilter = true;
            showGroupByMenu_Click(null, null);
            showFilterMenu_Click(null, null);
        }
        private void toolbarManager_ToolValueChanged(object sender, ToolEventArgs e)
        {
            Console.WriteLine("hm");
        }

        private void menuItem9_Click(object sender, System.EventArgs e)
        {
            About();
        }

        public void About()
        {
            using (AboutDialog aDialog = new AboutDialog())
                aDialog.ShowDialog();
        }

        /// <summary>
        /// Clearing DataSource drops the old editor's rows before the next editor is chosen;
        /// cancelling that choice closes the window.
        /// </summary>
        private void changeEditorMenuItem_Click(object sender, System.EventArgs e)
        {
            if (CloseEditor())
            {
                kbGrid.DataSource = null;
                activeEditor = SelectEditor();
                if (activeEditor == null) {
                    Close();
                    return; 
                }
                this.ResetTools();
                RefreshGrid();
                this.UpdateTitle();
            }
        }

        /// <summary>
        /// UpdateData commits the cell being edited to the data source on each change, so the
        /// editor's HasChanges and the Save and Refresh state follow every edit.
        /// </summary>
        private void kbGrid_CellChange(object sender, CellEventArgs e)
        {
            kbGrid.UpdateData();
            this.UpdateCues();
        }

        #region Utility Routines

        #endregion
    }
}
