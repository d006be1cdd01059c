/*
 * Code-behind that only loads the consultation filter view's XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace vCloud.Windows.Views.RemoteDiagnosis
{
    public partial class ConsulatationFilterView : UserControl
    {
        public ConsulatationFilterView()
        {
            InitializeComponent();
        }
    }
}
