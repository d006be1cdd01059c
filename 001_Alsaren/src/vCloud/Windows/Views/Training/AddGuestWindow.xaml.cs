
/*
 * Modal add-guest window that loads its XAML, then lists Header as its single caption element.
 */
namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// AddGuestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddGuestWindow : ModalWindow
    {
        public AddGuestWindow() : base(true, null)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { this.Header };
        }
    }
}
