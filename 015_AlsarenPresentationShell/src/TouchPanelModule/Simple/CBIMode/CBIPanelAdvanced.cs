/*
 * Provides a mode sub-panel whose PanelMode is fixed to SmallWindow once its XAML content is
 * loaded.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CBIMode
{
	/// <summary>
	/// CBIPanelAdvanced.xaml 的交互逻辑
	/// </summary>
	public partial class CBIPanelAdvanced : ModeSubPanel
	{
		public CBIPanelAdvanced()
		{
			InitializeComponent();
			PanelMode = PanelViewModeEnum.SmallWindow;
		}
	}
}
