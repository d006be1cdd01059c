/*
 * Code-behind for a modal window that loads its XAML, uses the Header element as its caption area
 * and is owned by the main window.
 */
using System.Windows.Controls;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// BuyVideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BuyVideoWindow : ModalWindow
    {
        public BuyVideoWindow() : base(true)
        {
            InitializeComponent();

            CaptionElements = new[] {Header};

            Owner = MainWindow.Instance;
        }
    }
}
