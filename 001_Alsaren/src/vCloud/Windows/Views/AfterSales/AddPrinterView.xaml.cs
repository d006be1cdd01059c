/*
 * Code-behind for a plain user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.AfterSales
{
    /// <summary>
    /// AddPrinterView.xaml 的交互逻辑
    /// </summary>
    public partial class AddPrinterView : UserControl
    {
        public AddPrinterView()
        {
            InitializeComponent();
        }
    }
}
