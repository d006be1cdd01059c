/*
 * Defines the EI common panel's second Live sub-panel, which reports the Advanced view mode after
 * loading its XAML.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.EIMode
{
	/// <summary>
	/// Interaction logic for EIPanelAdvanced.xaml
	/// </summary>
	public partial class EIPanelAdvanced : ModeSubPanel
    {
		public EIPanelAdvanced()
		{
			this.InitializeComponent();
            PanelMode = PanelViewModeEnum.Advanced;
		}
	}
}
