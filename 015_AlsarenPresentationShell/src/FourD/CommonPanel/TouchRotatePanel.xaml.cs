/*
 * Sets up a touch-rotation panel in 3D panel mode. The constructor loads the markup, lets the
 * mouse act as a touch device when debugShowCursor is "1", and picks a content template from the
 * layout setting. A button click sends the enclosing FourDCommonPanel back to its first sub-panel.
 */
using System.Windows;
using Alsaren.Controls.Gestures;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.FourD.CommonPanel
{
    /// <summary>
    /// TouchRotatePanel.xaml 的交互逻辑
    /// </summary>
    public partial class TouchRotatePanel
    {
        public TouchRotatePanel()
        {
            this.InitializeComponent();
            //调试模式显示鼠标
            
            if (ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") == "1")
                MouseTouchDevice.RegisterEvents(this);

            this.PanelMode = PanelViewModeEnum.ThreeDPanel;
            
            // Only the exact layout value "Portable" selects PortableContent; any other value,
            // including the default LayoutA, falls to NoramlContent.
            if (ResourceManager.AppSettings("Layouts_Themes", "Layout", "LayoutA")=="Portable")
            {
                ContentTemplate = Resources["PortableContent"] as DataTemplate;
            }
            else
            {
                ContentTemplate = Resources["NoramlContent"] as DataTemplate;
            }
        }

        
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var parent = Utility.GetParentObject<FourDCommonPanel>((DependencyObject)sender);
            // With no FourDCommonPanel ancestor, or only one sub-panel, the click does nothing.
            if (parent!=null&&parent.SubPanels.Count>1)
            {
                parent.CurrentSubPanel = parent.SubPanels[0];
            }
        }
    }
}
