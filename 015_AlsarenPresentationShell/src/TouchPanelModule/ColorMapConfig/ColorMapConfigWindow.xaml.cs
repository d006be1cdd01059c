/*
 * Supplies a color-map configuration window that creates its own view model whenever it was not
 * given one of the right type.
 */
using Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.ColorMapConfig
{
    /// <summary>
    /// ColorMapConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ColorMapConfigWindow : FunctionWindow
    {
        public ColorMapConfigWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // After the base call, any DataContext that is not a ColorMapConfigWindowViewModel,
            // null included, is replaced by a new one; a matching one is kept.
            if (this.DataContext as ColorMapConfigWindowViewModel == null)
            {
                ColorMapConfigWindowViewModel viewModel = new ColorMapConfigWindowViewModel();
                DataContext = viewModel;
            }
        }
    }
}
