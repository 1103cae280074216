/*
 * Acts as the application's main MDI window. The designer code builds a File/Exit and Help/About
 * menu and four toolbar dock areas. When the form loads, it builds the toolbar, registers an
 * AsqComponent, reads local settings, logs in, and hands the resulting RPC session and this window
 * to the patient/visit context tool. The order in Load matters: SetupToolBar creates the context
 * tool that later steps use, and the tool gets its session and MDI parent before it is reset. The
 * Exit menu item and the Exit toolbar button both end in ExitApplication, which closes the form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Infragistics.Win.UltraWinToolbars;
using GalvoZa.WellChildModule;
using GalvoZa.WellChildModule.Utilities;
namespace GalvoZa.WellChildModule.AsqComponent
{
	/// <summary>
	/// Summary description for DesktopWindow.
	/// </summary>
	public class DesktopWindow : System.Windows.Forms.Form
	{
    private IContainer components;
    private PatientContext _activeContext;
    private MainMenu mainMenu1;
    private MenuItem menuItem1;
    private MenuItem menuItem2;
    private MenuItem aboutMenuItem3;
    public Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager mdiManager;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarManager;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _DesktopWindow_Toolbars_Dock_Area_Left;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _DesktopWindow_Toolbars_Dock_Area_Right;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _DesktopWindow_Toolbars_Dock_Area_Top;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _DesktopWindow_Toolbars_Dock_Area_Bottom;
    private MenuItem menuItem3;
    private RpcSession _session;
    private PatientVisitContextTool _contextTool;
    /// <summary>
    /// Starts empty. Load adds one AsqComponent to it and then passes this same list object to the
    /// context tool.
    /// </summary>
    private ArrayList _components = new ArrayList();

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
		protected override void Dispose(bool disposing)
    {
      // The components container holds mainMenu1, mdiManager and toolbarManager, because each was
      // constructed with it, so disposing the container releases all three.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesktopWindow));
      this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.aboutMenuItem3 = new System.Windows.Forms.MenuItem();
      this.mdiManager = new Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager(this.components);
      this.toolbarManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
      this._DesktopWindow_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this._DesktopWindow_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this._DesktopWindow_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this._DesktopWindow_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this.menuItem3 = new System.Windows.Forms.MenuItem();
      ((System.ComponentModel.ISupportInitialize)(this.mdiManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.toolbarManager)).BeginInit();
      this.SuspendLayout();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem2});
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 0;
      this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem3});
      this.menuItem1.Text = "File";
      // 
      // menuItem2
      // 
      this.menuItem2.Index = 1;
      this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.aboutMenuItem3});
      this.menuItem2.Text = "Help";
      // 
      // aboutMenuItem3
      // 
      this.aboutMenuItem3.Index = 0;
      this.aboutMenuItem3.Text = "About...";
      this.aboutMenuItem3.Click += new System.EventHandler(this.aboutMenuItem3_Click);
      // 
      // mdiManager
      // 
      this.mdiManager.MdiParent = this;
      // 
      // toolbarManager
      // 
      this.toolbarManager.DesignerFlags = 1;
      this.toolbarManager.DockWithinContainer = this;
      // 
      // _DesktopWindow_Toolbars_Dock_Area_Left
      // 
      this._DesktopWindow_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._DesktopWindow_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
      this._DesktopWindow_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
      this._DesktopWindow_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
      this._DesktopWindow_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 0);
      this._DesktopWindow_Toolbars_Dock_Area_Left.Name = "_DesktopWindow_Toolbars_Dock_Area_Left";
      this._DesktopWindow_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 453);
      this._DesktopWindow_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarManager;
      // 
      // _DesktopWindow_Toolbars_Dock_Area_Right
      // 
      this._DesktopWindow_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._DesktopWindow_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
      this._DesktopWindow_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
      this._DesktopWindow_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
      this._DesktopWindow_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(696, 0);
      this._DesktopWindow_Toolbars_Dock_Area_Right.Name = "_DesktopWindow_Toolbars_Dock_Area_Right";
      this._DesktopWindow_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 453);
      this._DesktopWindow_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarManager;
      // 
      // _DesktopWindow_Toolbars_Dock_Area_Top
      // 
      this._DesktopWindow_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._DesktopWindow_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
      this._DesktopWindow_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
      this._DesktopWindow_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
      this._DesktopWindow_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
      this._DesktopWindow_Toolbars_Dock_Area_Top.Name = "_DesktopWindow_Toolbars_Dock_Area_Top";
      this._DesktopWindow_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(696, 0);
      this._DesktopWindow_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarManager;
      // 
      // _DesktopWindow_Toolbars_Dock_Area_Bottom
      // 
      this._DesktopWindow_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._DesktopWindow_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
      this._DesktopWindow_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
      this._DesktopWindow_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
      this._DesktopWindow_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 453);
      this._DesktopWindow_Toolbars_Dock_Area_Bottom.Name = "_DesktopWindow_Toolbars_Dock_Area_Bottom";
      this._DesktopWindow_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(696, 0);
      this._DesktopWindow_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarManager;
      // 
      // menuItem3
      // 
      this.menuItem3.Index = 0;
      this.menuItem3.Text = "Exit";
      this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
      // 
      // DesktopWindow
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(696, 453);
      this.Controls.Add(this._DesktopWindow_Toolbars_Dock_Area_Left);
      this.Controls.Add(this._DesktopWindow_Toolbars_Dock_Area_Right);
      this.Controls.Add(this._DesktopWindow_Toolbars_Dock_Area_Top);
      this.Controls.Add(this._DesktopWindow_Toolbars_Dock_Area_Bottom);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.IsMdiContainer = true;
      this.Menu = this.mainMenu1;
      this.Name = "DesktopWindow";
      this.Text = "DesktopWindow";
      this.Load += new System.EventHandler(this.DesktopWindow_Load);
      ((System.ComponentModel.ISupportInitialize)(this.mdiManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.toolbarManager)).EndInit();
      this.ResumeLayout(false);

    }
		#endregion
    public PatientContext ActiveContext
    {
      get
      {
        return _activeContext;
      }
      set
      {
        _activeContext = value;
      }
    }
    public ArrayList WcmComponents
    {
      get
      {
        return _components;
      }
      set
      {
        _components = value;
      }
    }   
		/// <summary>
		/// If login fails, the form closes before the settings are written back and before the
		/// context tool gets a session or MDI parent.
		/// </summary>
		private void DesktopWindow_Load(object sender, System.EventArgs e)
    {
      UpdateTitle();
      //Create the toolbar and all of its elements!
      SetupToolBar();
      // ContextTool is only non-null here because SetupToolBar created it on the line above.
      WcmComponents.Add(new AsqComponent());
      ContextTool.WcmComponents = WcmComponents;
      LoginProcess l = new LoginProcess();      
      LocalConfiguration lc = new LocalConfiguration();
      // The settings file lives under the roaming AppData folder, in GalvoZa\WellChildModule.
      string appFolder = System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "GalvoZa"), "WellChildModule");
      // CreateDirectory does nothing when the folder already exists, so this step is harmless on
      // every start after the first.
      System.IO.Directory.CreateDirectory(appFolder);
      lc.Read(System.IO.Path.Combine(appFolder, "PCC+ASQ.xml"));

      // The assignment stores the login result in Session and tests that same value, so a null
      // result leaves Session null as well as closing the form.
      if ((Session = l.Login(lc)) == null)
      {
        //Exit if the connection failed!
        Close();
        return;
      }
      // Settings are persisted only after a successful login.
      lc.Write();
      // Enable the horizontal and vertical orientations of tab groups.
      this.mdiManager.AllowHorizontalTabGroups = true ;
      this.mdiManager.AllowNestedTabGroups = Infragistics.Win.DefaultableBoolean.True;
      this.mdiManager.AllowVerticalTabGroups = true;      
      // Rpc and Mdi are assigned before Reset, so the tool has its session and parent window when
      // it resets.
      ContextTool.Rpc = Session;
      ContextTool.Mdi = this;
      UpdateTitle();
      ContextTool.Reset();
    }
    private void UpdateTitle()
    {
      this.Text = "PCC+ASQ";
    }
    public RpcSession Session
    {
      get
      {
        return _session;
      }
      set
      {
        _session = value;
      }
    }

    /// <summary>
    /// Builds the manifest resource name from the calling assembly's simple name plus the path with
    /// backslashes turned into dots. For example, Icons\check.png in an assembly named X becomes
    /// X.Icons.check.png. If no such resource exists, GetManifestResourceStream returns null and
    /// Image.FromStream throws.
    /// </summary>
    public System.Drawing.Image ExtractEmbeddedImage(string aPath)
    {
      string fullResourceName = System.Reflection.Assembly.GetCallingAssembly().GetName().Name + "." + aPath.Replace('\\', '.');
      System.IO.Stream aImageStream = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream(fullResourceName);

      return System.Drawing.Image.FromStream(aImageStream);
    }

    /// <summary>
    /// Registers every tool on the manager under a string key, then places tools on the Primary
    /// toolbar by those keys. Only Exit, Context, the spacer and About are placed on it. This
    /// method also creates the PatientVisitContextTool that Load depends on.
    /// </summary>
    protected virtual void SetupToolBar()
    {
      this.toolbarManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.OfficeXP;
      this.toolbarManager.LockToolbars = true;
      this.toolbarManager.UseLargeImagesOnMenu = true;
      this.toolbarManager.UseLargeImagesOnToolbar = true;

      this.toolbarManager.ToolbarSettings.Appearance.BackColor = Color.White;
      this.toolbarManager.ToolbarSettings.Appearance.BackColor2 = Color.White;
      this.toolbarManager.ToolbarSettings.Appearance.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      this.toolbarManager.Appearance.BackColor = Color.White;
      this.toolbarManager.Appearance.BackColor2 = Color.White;
      this.toolbarManager.DockAreaAppearance.BackColor = Color.White;
      this.toolbarManager.DockAreaAppearance.BackColor2 = Color.White;

      //Adding a Main Menu Bar
      Infragistics.Win.UltraWinToolbars.UltraToolbar toolbar;
      toolbar = this.toolbarManager.Toolbars.AddToolbar("Primary");
      // Marking the toolbar as the main menu bar makes it take the menu-bar role in the toolbar
      // manager.
      toolbar.IsMainMenuBar = true;
      toolbar.Visible = true;

      //We should place the toolbar at the top!
      toolbar.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;

      toolbar.Settings.GrabHandleStyle = Infragistics.Win.UltraWinToolbars.GrabHandleStyle.Standard;

      //Place the text to the right of the buttons
      toolbar.Settings.CaptionPlacement = Infragistics.Win.TextPlacement.AfterImage;


      //Create a SaveToolbar Button Tool
      //
      Infragistics.Win.UltraWinToolbars.ButtonTool button = null;
      Infragistics.Win.UltraWinToolbars.ControlContainerTool control = null;
      // SaveChanges and Refresh get a caption, an image and a tooltip, but this method attaches no
      // ToolClick handler to them.
      button = new Infragistics.Win.UltraWinToolbars.ButtonTool("SaveChanges");
      button.SharedProps.Caption = "Save";
      button.SharedProps.AppearancesLarge.Appearance.Image = this.ExtractEmbeddedImage(@"Icons\check.png");
      button.SharedProps.ToolTipText = "Save Changes";

      this.toolbarManager.Tools.Add(button);

      //Create a Refresh Button Tool
      button = new Infragistics.Win.UltraWinToolbars.ButtonTool("Refresh");
      button.SharedProps.Caption = "Refresh";
      button.SharedProps.AppearancesLarge.Appearance.Image = this.ExtractEmbeddedImage(@"Icons\refresh.png");
      button.SharedProps.ToolTipText = "Refresh data from RPMS";

      this.toolbarManager.Tools.Add(button);

     button = new Infragistics.Win.UltraWinToolbars.ButtonTool("Exit");
      // The handler is attached to the tool registered on the manager, so the instance later added
      // to the toolbar by the Exit key raises it.
      button.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.exit_ToolClick);
      button.SharedProps.Caption = "Exit";
      button.SharedProps.AppearancesLarge.Appearance.Image = this.ExtractEmbeddedImage(@"Icons\error.png");
      button.SharedProps.ToolTipText = "Exit Application";

      this.toolbarManager.Tools.Add(button);



      control = new Infragistics.Win.UltraWinToolbars.ControlContainerTool("Context");
      control.SharedProps.ToolTipText = "Patient/Visit";

      this.toolbarManager.Tools.Add(control);
      // The context tool is created here and hosted inside the Context container tool, so it
      // appears on the toolbar as an embedded control.
      this.ContextTool = new PatientVisitContextTool();
      control.Control = this.ContextTool;

      button = new Infragistics.Win.UltraWinToolbars.ButtonTool("About");
      button.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.about_ToolClick);
      button.SharedProps.Caption = "About";
      button.SharedProps.AppearancesLarge.Appearance.Image = this.ExtractEmbeddedImage(@"Icons\about.png");
      button.SharedProps.ToolTipText = "About and Help";

      this.toolbarManager.Tools.Add(button);

      //Add an extra spacer between the various categories
      Infragistics.Win.UltraWinToolbars.LabelTool spacerLabel = new Infragistics.Win.UltraWinToolbars.LabelTool("LeftRightSpacer");
      // With zero width and Spring set, the empty label stretches to fill the free space, which
      // pushes the tools after it, here About, to the far end of the toolbar.
      spacerLabel.SharedProps.Width = 0;
      spacerLabel.InstanceProps.Caption = "";
      spacerLabel.SharedProps.Spring = true;

      this.toolbarManager.Tools.Add(spacerLabel);

      // Each key passed to AddTool must match a key registered on toolbarManager.Tools above.
      toolbar.Tools.AddTool("Exit");
      // IsFirstInGroup starts a new group at Context, separating it from Exit.
      toolbar.Tools.AddTool("Context").InstanceProps.IsFirstInGroup = true;


      toolbar.Tools.AddTool("LeftRightSpacer");

      toolbar.Tools.AddTool("About");
      toolbar.Settings.CaptionPlacement = Infragistics.Win.TextPlacement.AfterImage;
      toolbar.Settings.ToolDisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
    }
    private void exit_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
    {
      ExitApplication();
    }
    private void about_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
    {
      this.OpenAboutDialog();
    }
    public PatientVisitContextTool ContextTool
    {
      get { return _contextTool; }
      set { _contextTool = value; }
    }
    private void aboutMenuItem3_Click(object sender, System.EventArgs e)
    {
      OpenAboutDialog();
    }
    private void OpenAboutDialog()
    {
      // ShowDialog blocks until the About dialog closes, and the using block then disposes it.
      using (AboutDialog a = new AboutDialog())
        a.ShowDialog();
    }
    private void menuItem3_Click(object sender, System.EventArgs e)
    {
      ExitApplication();
    }
    /// <summary>
    /// Shared by the Exit menu item and the Exit toolbar button, so closing behaviour only needs
    /// changing here.
    /// </summary>
    public void ExitApplication()
    {
      Close();
    }
    
	}
}
