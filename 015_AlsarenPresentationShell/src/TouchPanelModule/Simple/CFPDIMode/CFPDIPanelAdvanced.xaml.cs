/*
 * Provides a mode sub-panel that loads its XAML and then fixes its PanelMode to SmallWindow.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CFPDIMode
{
	/// <summary>
	/// CFPDIPanelAdvanced.xaml 的交互逻辑
	/// </summary>
	public partial class CFPDIPanelAdvanced : ModeSubPanel
	{
		public CFPDIPanelAdvanced()
		{
			InitializeComponent();
			PanelMode = PanelViewModeEnum.SmallWindow;
		}
	}
}
