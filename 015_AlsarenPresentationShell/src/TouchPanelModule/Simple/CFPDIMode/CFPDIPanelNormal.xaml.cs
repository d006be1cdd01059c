/*
 * Provides a live-state sub-panel that loads its XAML and sets its PanelMode to FullScreen.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CFPDIMode
{
	/// <summary>
	/// CFPDIPanelNormal.xaml 的交互逻辑
	/// </summary>
	public partial class CFPDIPanelNormal : ModeSubPanel
	{
		public CFPDIPanelNormal()
		{
			InitializeComponent();
			PanelMode = PanelViewModeEnum.FullScreen;
		}
	}
}
