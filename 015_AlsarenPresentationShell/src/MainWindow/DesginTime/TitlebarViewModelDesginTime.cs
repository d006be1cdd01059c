/*
 * Design-time title bar view model whose constructor sets the hospital name, MI, TI label, TI
 * value and depth to fixed strings for the XAML designer.
 */
using Alsaren.Modules.StatusInfoModule.View.ViewModels;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.MainWindow.DesginTime {
    /// <summary>
    /// MainWindow.xaml 模拟数据类
    /// </summary>
    public class TitlebarViewModelDesginTime : TitlebarViewModel {
        public TitlebarViewModelDesginTime() {
            HospitalName= "示例医院";
            MI = "MI 1.0";
            TIDescription = "TIB";
            TI = "1.0";
            Depth = "15.00";
        }
    }
}
