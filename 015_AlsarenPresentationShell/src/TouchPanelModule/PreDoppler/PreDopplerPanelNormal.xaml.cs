/*
 * Normal-view sub-panel for the pre-doppler touch panel; it sets PanelMode to Normal once its XAML
 * has loaded.
 */
namespace Alsaren.Presentation.Shell.TouchPanelModule.PreDoppler
{
    /// <summary>
    /// PreDopplerPanelNormal.xaml 的交互逻辑
    /// </summary>
    public partial class PreDopplerPanelNormal : Controls.Commons.ModeSubPanel
    {
        #region Construction

        public PreDopplerPanelNormal()
        {
            InitializeComponent();

            this.PanelMode = Infrastructure.Enums.PanelViewModeEnum.Normal;
        }

        #endregion
    }
}
