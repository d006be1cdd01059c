/*
 * Provides a mode sub-panel that loads its XAML and switches its PanelMode to ImageSearch.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CFPDIMode
{
	/// <summary>
	/// CFPDIPanelFreezed.xaml 的交互逻辑
	/// </summary>
	public partial class CFPDIPanelFreezed : ModeSubPanel
	{
		public CFPDIPanelFreezed()
		{
			InitializeComponent();
			PanelMode = PanelViewModeEnum.ImageSearch;
		}
	}
}
