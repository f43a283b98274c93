// Stand-in for the theme of the DockPanelSuite.ThemeVS2015 package, which is not served here.
// It uses the docking library's own plain factories (no tabs, no captions) and an auto-hide strip
// that stays hidden, since Mono ignores the region that lets the library's strip be seen through.
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class VS2015LightTheme : ThemeBase
    {
        public VS2015LightTheme()
        {
            DockPanelExtender plain = new DockPanel().Theme.Extender;
            this.Extender.AutoHideStripFactory = new HiddenAutoHideStripFactory();
            this.Extender.AutoHideWindowFactory = plain.AutoHideWindowFactory;
            this.Extender.DockIndicatorFactory = plain.DockIndicatorFactory;
            this.Extender.DockOutlineFactory = plain.DockOutlineFactory;
            this.Extender.DockPaneCaptionFactory = plain.DockPaneCaptionFactory;
            this.Extender.DockPaneFactory = plain.DockPaneFactory;
            this.Extender.DockPaneSplitterControlFactory = plain.DockPaneSplitterControlFactory;
            this.Extender.DockPaneStripFactory = plain.DockPaneStripFactory;
            this.Extender.DockWindowFactory = plain.DockWindowFactory;
            this.Extender.FloatWindowFactory = plain.FloatWindowFactory;
            this.Extender.PaneIndicatorFactory = plain.PaneIndicatorFactory;
            this.Extender.PanelIndicatorFactory = plain.PanelIndicatorFactory;
            this.Extender.WindowSplitterControlFactory = plain.WindowSplitterControlFactory;
        }

        private class HiddenAutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
        {
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
            {
                return new HiddenAutoHideStrip(panel);
            }
        }

        private class HiddenAutoHideStrip : AutoHideStripBase
        {
            public HiddenAutoHideStrip(DockPanel panel) : base(panel)
            {
                this.Visible = false;
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                return Rectangle.Empty;
            }

            protected override IDockContent HitTest(Point point)
            {
                return null;
            }

            protected override int MeasureHeight()
            {
                return 0;
            }
        }
    }
}
