/*
 * Provides a second advanced sub-panel that also uses SmallWindow mode. It is added only for the
 * Portable layout.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CFPDIMode
{
	/// <summary>
	/// CFPDIPanelAdvanced2.xaml 的交互逻辑
	/// </summary>
	public partial class CFPDIPanelAdvanced2 : ModeSubPanel
	{
		public CFPDIPanelAdvanced2()
		{
			InitializeComponent();
			PanelMode = PanelViewModeEnum.SmallWindow;
		}
	}
}
