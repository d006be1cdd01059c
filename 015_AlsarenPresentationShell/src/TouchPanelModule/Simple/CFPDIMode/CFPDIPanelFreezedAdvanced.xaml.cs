/*
 * Provides a freezed-state sub-panel that loads its XAML and sets PanelMode to ImageSearch.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CFPDIMode
{
	/// <summary>
	/// CFPDIPanelFreezedAdvanced.xaml 的交互逻辑
	/// </summary>
	public partial class CFPDIPanelFreezedAdvanced : ModeSubPanel
	{
		public CFPDIPanelFreezedAdvanced()
		{
			InitializeComponent();
			PanelMode = PanelViewModeEnum.ImageSearch;
		}
	}
}
