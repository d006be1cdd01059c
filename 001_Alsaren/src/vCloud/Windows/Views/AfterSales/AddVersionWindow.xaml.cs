/*
 * Code-behind for a modal window that only loads its XAML, passing true to the ModalWindow base.
 */
namespace vCloud.Windows.Views.AfterSales
{
    /// <summary>
    /// AddVersionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddVersionWindow : ModalWindow
    {
        public AddVersionWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
