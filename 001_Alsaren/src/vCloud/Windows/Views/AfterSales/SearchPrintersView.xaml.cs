/*
 * User control with no logic of its own; all content and bindings come from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.AfterSales
{
    /// <summary>
    /// SearchPrintersView.xaml 的互動邏輯
    /// </summary>
    public partial class SearchPrintersView : UserControl
    {
        public SearchPrintersView()
        {
            InitializeComponent();
        }
    }
}
