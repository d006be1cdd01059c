/*
 * Code-behind for the teaching edit modal window, which passes true to the ModalWindow base
 * constructor and loads its XAML.
 */
using System.Windows;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// TeachingEditView.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingEditView : ModalWindow
    {
        public TeachingEditView():base(true)
        {
            InitializeComponent();
        }
    }
}
