/*
 * Normal-view sub-panel for the PW/CW touch panel; after loading its XAML it sets PanelMode to
 * Normal.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.TouchPanelModule.PWCWMode
{
    /// <summary>
    /// PWCWPanelNormal.xaml 的交互逻辑
    /// </summary>
    public partial class PWCWPanelNormal : Controls.Commons.ModeSubPanel
    {
        #region Construction

        public PWCWPanelNormal()
        {
            InitializeComponent();

            this.PanelMode = Infrastructure.Enums.PanelViewModeEnum.Normal;
        }

        #endregion
    }
}
