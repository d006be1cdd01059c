/*
 * Code-behind for the income page user control; it only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// MyIncomePageView.xaml 的交互逻辑
    /// </summary>
    public partial class MyIncomePageView : UserControl
    {
        public MyIncomePageView()
        {
            InitializeComponent();
        }
    }
}
