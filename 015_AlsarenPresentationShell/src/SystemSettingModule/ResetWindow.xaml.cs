/*
 * Reset window whose view model is made on demand. After the base step, a new ResetWindowViewModel
 * becomes the DataContext unless one of that type is already set.
 */
using Alsaren.Modules.SystemSettingModule;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.SystemSettingModule {
	/// <summary>
	/// ResetWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ResetWindow : FunctionWindow {
		private ResetWindowViewModel _viewModel;

		public ResetWindow() {
			InitializeComponent();
		}

		public override void GenerateViewModel(object dataContext) {
			base.GenerateViewModel(dataContext);

		    var meterVM = this.DataContext as ResetWindowViewModel;
			if (meterVM == null) {
				_viewModel = new ResetWindowViewModel();
                DataContext = _viewModel;
			}
		}
	}
}
