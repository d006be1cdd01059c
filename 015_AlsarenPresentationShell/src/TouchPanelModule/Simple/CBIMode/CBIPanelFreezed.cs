/*
 * Provides a mode sub-panel that sets its PanelMode to ImageSearch after loading its XAML.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CBIMode
{
	/// <summary>
	/// CBIPanelFreezed.xaml 的交互逻辑
	/// </summary>
	public partial class CBIPanelFreezed : ModeSubPanel
	{
		public CBIPanelFreezed()
		{
			InitializeComponent();
			PanelMode = PanelViewModeEnum.ImageSearch;
		}
	}
}
