// Stand-in for the Infragistics WinForms controls, built on Windows Forms.
// Each UltraToolbar is a ToolStrip docked on the manager's DockWithinContainer, each tool a
// ToolStripItem on it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    public enum DockedPosition { Top = 1, Bottom, Left, Right } // the DockStyle values
    public enum ToolbarStyle { OfficeXP }
    public enum GrabHandleStyle { Standard, None }
    public enum ToolDisplayStyle { ImageAndText }

    public delegate void ToolEventHandler(object sender, ToolEventArgs e);
    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    public class ToolEventArgs : EventArgs
    {
        internal ToolEventArgs(ToolBase tool) { Tool = tool; }
        public ToolBase Tool { get; }
    }

    public class ToolClickEventArgs : ToolEventArgs
    {
        internal ToolClickEventArgs(ToolBase tool) : base(tool) { }
    }

    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        public UltraToolbarsManager(IContainer container)
        {
            container?.Add(this);
            Toolbars = new ToolbarsCollection(this);
            Tools = new RootToolsCollection(this);
        }

        public int DesignerFlags { get; set; }
        /// <summary>The form the toolbars dock on.</summary>
        public Control DockWithinContainer { get; set; }
        /// <summary>
        /// Style, LockToolbars, the two large-image flags and both Appearance objects are only
        /// stored; nothing in this stub reads them, whereas the library's manager applies them to
        /// how its toolbars look and behave.
        /// </summary>
        public ToolbarStyle Style { get; set; }
        public bool LockToolbars { get; set; }
        public bool UseLargeImagesOnMenu { get; set; }
        public bool UseLargeImagesOnToolbar { get; set; }
        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();
        public Appearance Appearance { get; } = new Appearance();
        public Appearance DockAreaAppearance { get; } = new Appearance();
        public ToolbarsCollection Toolbars { get; }
        public RootToolsCollection Tools { get; }

        public event ToolClickEventHandler ToolClick;
        /// <summary>Never raised: no tool here has a value.</summary>
        public event ToolEventHandler ToolValueChanged { add { } remove { } }

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, so every property takes effect as soon as
        /// it is set; the library's manager defers its setup until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        internal void OnToolClick(ToolClickEventArgs e) => ToolClick?.Invoke(this, e);
    }

    /// <summary>The designer's docking panel; the toolbars dock on the form itself.</summary>
    public class UltraToolbarsDockArea : Control
    {
        public DockedPosition DockedPosition { get; set; }
        public UltraToolbarsManager ToolbarsManager { get; set; }
    }

    public class ToolbarSettings
    {
        public Appearance Appearance { get; } = new Appearance();
        public GrabHandleStyle GrabHandleStyle { get; set; }
        public TextPlacement CaptionPlacement { get; set; }
        public ToolDisplayStyle ToolDisplayStyle { get; set; }
    }

    public class ToolbarsCollection
    {
        private readonly UltraToolbarsManager _manager;
        private readonly List<UltraToolbar> _toolbars = new List<UltraToolbar>();

        internal ToolbarsCollection(UltraToolbarsManager manager) { _manager = manager; }

        public UltraToolbar this[string key] => _toolbars.Find(t => t.Key == key) ?? throw new KeyNotFoundException(key);

        public UltraToolbar AddToolbar(string key)
        {
            UltraToolbar toolbar = new UltraToolbar(_manager, key);
            _toolbars.Add(toolbar);
            _manager.DockWithinContainer?.Controls.Add(toolbar.Strip);
            return toolbar;
        }
    }

    public class UltraToolbar
    {
        internal readonly ToolStrip Strip = new ToolStrip();
        internal readonly UltraToolbarsManager Manager;
        internal readonly string Key;

        internal UltraToolbar(UltraToolbarsManager manager, string key)
        {
            Manager = manager;
            Key = key;
            Tools = new ToolsCollection(this);
            Strip.Dock = DockStyle.Top;
        }

        /// <summary>
        /// IsMainMenuBar is only stored, so a toolbar marked as the main menu bar is still an
        /// ordinary ToolStrip here, unlike the library, where it becomes the form's menu bar.
        /// </summary>
        public bool IsMainMenuBar { get; set; }
        public ToolbarSettings Settings { get; } = new ToolbarSettings();
        public ToolsCollection Tools { get; }
        public bool Visible { get => Strip.Visible; set => Strip.Visible = value; }
        public DockedPosition DockedPosition { get => (DockedPosition)Strip.Dock; set => Strip.Dock = (DockStyle)value; }
    }

    /// <summary>The manager's tools; a toolbar shows those whose keys it adds.</summary>
    public class RootToolsCollection
    {
        private readonly UltraToolbarsManager _manager;
        private readonly List<ToolBase> _tools = new List<ToolBase>();

        internal RootToolsCollection(UltraToolbarsManager manager) { _manager = manager; }

        public void Add(ToolBase tool)
        {
            tool.Manager = _manager;
            _tools.Add(tool);
        }

        internal ToolBase Find(string key) => _tools.Find(t => t.Key == key) ?? throw new KeyNotFoundException(key);
    }

    public class ToolsCollection
    {
        private readonly UltraToolbar _toolbar;
        private readonly List<ToolBase> _tools = new List<ToolBase>();
        private ToolStripItem _spring;

        internal ToolsCollection(UltraToolbar toolbar) { _toolbar = toolbar; }

        public ToolBase this[string key] => _tools.Find(t => t.Key == key) ?? throw new KeyNotFoundException(key);
        public bool Exists(string key) => _tools.Exists(t => t.Key == key);

        /// <summary>
        /// Shows the manager's tool at the end of the toolbar. Tools after a spring are
        /// right-aligned, and a ToolStrip lays those out from the right edge in list order, so
        /// each goes in just after the spring.
        /// </summary>
        public ToolBase AddTool(string key)
        {
            ToolBase tool = _toolbar.Manager.Tools.Find(key);
            ToolStrip strip = _toolbar.Strip;
            tool.Item = tool.CreateItem();
            tool.Update();
            if (_spring != null)
            {
                tool.Item.Alignment = ToolStripItemAlignment.Right;
                strip.Items.Insert(strip.Items.IndexOf(_spring) + 1, tool.Item);
            }
            else
                strip.Items.Add(tool.Item);
            if (tool.SharedProps.Spring)
                _spring = tool.Item;
            // Mono's ToolStrip does not grow for a tall hosted control.
            int height = tool.Item.GetPreferredSize(Size.Empty).Height + 3;
            if (height > strip.Height)
            {
                strip.AutoSize = false;
                strip.Height = height;
            }
            _tools.Add(tool);
            return tool;
        }
    }

    public class ToolAppearances
    {
        public Appearance Appearance { get; } = new Appearance();
    }

    /// <summary>Settings shared by every instance of a tool.</summary>
    public class SharedProps
    {
        private readonly ToolBase _tool;
        private string _caption = "";
        private string _toolTipText = "";
        private bool _enabled = true;

        internal SharedProps(ToolBase tool) { _tool = tool; }

        public ToolAppearances AppearancesLarge { get; } = new ToolAppearances();
        /// <summary>
        /// Width is stored but never applied to the ToolStripItem, so an item keeps its own
        /// preferred width here, unlike the library, which sizes the tool by it.
        /// </summary>
        public int Width { get; set; }
        public bool Spring { get; set; }
        public string Caption { get => _caption; set { _caption = value; _tool.Update(); } }
        public string ToolTipText { get => _toolTipText; set { _toolTipText = value; _tool.Update(); } }
        public bool Enabled { get => _enabled; set { _enabled = value; _tool.Update(); } }
    }

    /// <summary>Settings of the tool on its toolbar.</summary>
    public class InstanceProps
    {
        private readonly ToolBase _tool;
        private bool _isFirstInGroup;

        internal InstanceProps(ToolBase tool) { _tool = tool; }

        /// <summary>
        /// The instance caption is only stored and never shown; the item always shows
        /// SharedProps.Caption in this stub.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>Set to true on a tool on a toolbar, puts a separator before it.</summary>
        public bool IsFirstInGroup
        {
            get => _isFirstInGroup;
            set
            {
                ToolStripItem item = _tool.Item;
                // In this stub, setting false never removes a separator that was added earlier.
                // Setting true on a tool that is not yet on a toolbar is dropped rather than kept
                // for later, unlike the library, which keeps the setting either way.
                if (!value || _isFirstInGroup || item == null || item.Owner == null)
                    return;
                _isFirstInGroup = true;
                ToolStripSeparator separator = new ToolStripSeparator();
                separator.Alignment = item.Alignment;
                int index = item.Owner.Items.IndexOf(item);
                item.Owner.Items.Insert(item.Alignment == ToolStripItemAlignment.Right ? index + 1 : index, separator);
            }
        }
    }

    public abstract class ToolBase
    {
        internal UltraToolbarsManager Manager;
        internal ToolStripItem Item;

        protected ToolBase(string key)
        {
            Key = key;
            SharedProps = new SharedProps(this);
            InstanceProps = new InstanceProps(this);
        }

        public string Key { get; }
        public SharedProps SharedProps { get; }
        public InstanceProps InstanceProps { get; }
        /// <summary>Null until the tool is on a toolbar.</summary>
        public UIElement UIElement => Item == null ? null : new UIElement(Item);

        public event ToolClickEventHandler ToolClick;

        internal abstract ToolStripItem CreateItem();

        internal virtual void Update()
        {
            if (Item == null)
                return;
            Item.Text = SharedProps.Caption;
            Item.ToolTipText = SharedProps.ToolTipText;
            Item.Enabled = SharedProps.Enabled;
        }

        internal virtual void OnClick()
        {
            ToolClickEventArgs e = new ToolClickEventArgs(this);
            ToolClick?.Invoke(this, e);
            Manager?.OnToolClick(e);
        }
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key) { }

        internal override ToolStripItem CreateItem()
        {
            ToolStripButton button = new ToolStripButton();
            button.Image = SharedProps.AppearancesLarge.Appearance.Image;
            button.ImageScaling = ToolStripItemImageScaling.None;
            button.Click += (s, e) => OnClick();
            return button;
        }
    }

    /// <summary>A check button: a click flips Checked, then raises ToolClick.</summary>
    public class StateButtonTool : ButtonTool
    {
        private bool _checked;

        public StateButtonTool(string key) : base(key) { }

        public bool Checked { get => _checked; set { _checked = value; Update(); } }

        internal override void Update()
        {
            base.Update();
            if (Item != null)
                ((ToolStripButton)Item).Checked = _checked;
        }

        internal override void OnClick()
        {
            Checked = !Checked;
            base.OnClick();
        }
    }

    /// <summary>A label; with SharedProps.Spring the tools after it sit at the right end.</summary>
    public class LabelTool : ToolBase
    {
        public LabelTool(string key) : base(key) { }

        internal override ToolStripItem CreateItem() => new ToolStripLabel();
    }

    /// <summary>Hosts Control, which must be set before the tool goes on a toolbar.</summary>
    public class ControlContainerTool : ToolBase
    {
        public ControlContainerTool(string key) : base(key) { }

        public Control Control { get; set; }

        internal override ToolStripItem CreateItem() => new FixedSizeHost(Control ?? new Control());

        internal override void Update()
        {
            if (Item != null)
                Item.ToolTipText = SharedProps.ToolTipText;
        }

        // Keeps the control's own size, which mono's host would shrink.
        private class FixedSizeHost : ToolStripControlHost
        {
            private readonly Size _size;

            public FixedSizeHost(Control control) : base(control) { _size = control.Size; }

            public override Size GetPreferredSize(Size constrainingSize) => _size;

            // Mono's layout may give the host a shorter row; the control keeps its own size at
            // the top of the toolbar, which is made tall enough for it.
            protected override void OnBoundsChanged()
            {
                base.OnBoundsChanged();
                Control.Bounds = new Rectangle(Bounds.X, 1, _size.Width, _size.Height);
            }
        }
    }
}
