// Stand-in for the Infragistics WinForms controls, built on Windows Forms.
// Shared appearance types, the label and the tabbed MDI manager.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }
    public enum UIElementBorderStyle { Solid, Dotted }
    public enum GradientStyle { None, Vertical, BackwardDiagonal }
    public enum GradientAlignment { Element }
    public enum TextTrimming { EllipsisCharacter }
    public enum HAlign { Default, Left, Center }
    public enum HeaderStyle { Default, XPThemed }
    public enum TextPlacement { AfterImage, BelowImage }

    /// <summary>Colours, alignment and image of an element. The grid and toolbars read it when they draw.</summary>
    public class Appearance
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color ForeColor { get; set; }
        public Color ForeColorDisabled { get; set; }
        public Color BorderColor { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public HAlign TextHAlign { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public Image Image { get; set; }
        public FontData FontData { get; } = new FontData();
    }

    public class FontData
    {
        public DefaultableBoolean Bold { get; set; }
    }

    /// <summary>The drawn part of a toolbar tool.</summary>
    public class UIElement
    {
        private readonly ToolStripItem _item;

        internal UIElement(ToolStripItem item) { _item = item; }

        public void Invalidate(bool recursive) => _item.Invalidate();
    }
}

namespace Infragistics.Win.Misc
{
    public class UltraLabel : Label
    {
    }
}

namespace Infragistics.Win.UltraWinTabbedMdi
{
    /// <summary>
    /// Holds the tab settings; the MDI children of MdiParent show as ordinary MDI windows that fill
    /// its client area, as a tabbed document does.
    /// </summary>
    public class UltraTabbedMdiManager : Component, ISupportInitialize
    {
        private Form _mdiParent;

        public UltraTabbedMdiManager(IContainer container) { container?.Add(this); }

        public Form MdiParent
        {
            get => _mdiParent;
            set
            {
                _mdiParent = value;
                // Mono draws a child maximized while it is being shown at its old size, so this waits
                // until the showing is done.
                value.MdiChildActivate += (sender, e) =>
                {
                    Form child = value.ActiveMdiChild;
                    if (child != null)
                        value.BeginInvoke((MethodInvoker)(() => child.WindowState = FormWindowState.Maximized));
                };
            }
        }
        public bool AllowHorizontalTabGroups { get; set; }
        public bool AllowVerticalTabGroups { get; set; }
        public DefaultableBoolean AllowNestedTabGroups { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
