/*
 * Provides a mode sub-panel whose PanelMode is set to InitialWindow right after its XAML loads.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CBIMode
{
	/// <summary>
	/// CBIPanelNormal.xaml 的交互逻辑
	/// </summary>
	public partial class CBIPanelNormal : ModeSubPanel
	{
		public CBIPanelNormal()
		{
			InitializeComponent();
			PanelMode = PanelViewModeEnum.InitialWindow;
		}
	}
}
