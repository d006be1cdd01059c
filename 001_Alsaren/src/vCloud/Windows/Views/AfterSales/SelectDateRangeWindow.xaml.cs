/*
 * Modal window with no logic of its own beyond registering its Header element as the caption area.
 */
using System.Windows;

namespace vCloud.Windows.Views.AfterSales
{
    /// <summary>
    /// Interaction logic for SelectDateRangeWindow.xaml
    /// </summary>
    public partial class SelectDateRangeWindow : ModalWindow
    {
        public SelectDateRangeWindow()
            : base(true, null)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
   
    }
}
