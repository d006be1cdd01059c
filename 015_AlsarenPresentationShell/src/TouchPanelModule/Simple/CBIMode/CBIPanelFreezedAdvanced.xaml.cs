/*
 * Provides a sub-panel that only loads its XAML and keeps whatever PanelMode ModeSubPanel gives
 * it.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CBIMode
{
	/// <summary>
	/// CBIPanelFreezedAdvanced.xaml 的交互逻辑
	/// </summary>
	public partial class CBIPanelFreezedAdvanced : ModeSubPanel
	{
		public CBIPanelFreezedAdvanced()
		{
			InitializeComponent();
		}
	}
}
