/*
 * Normal-view sub-panel for the M mode touch panel; it sets PanelMode to Normal after loading its
 * XAML.
 */
namespace Alsaren.Presentation.Shell.TouchPanelModule.MMode
{
    /// <summary>
    /// MPanelNormal.xaml 的交互逻辑
    /// </summary>
    public partial class MPanelNormal : Controls.Commons.ModeSubPanel
    {
        #region Construction

        public MPanelNormal()
        {
            InitializeComponent();

            this.PanelMode = Infrastructure.Enums.PanelViewModeEnum.Normal;
        }

        #endregion
    }
}
