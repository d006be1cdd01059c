/*
 * Builds the teacher configuration window, passing false and the owner to the base constructor,
 * and lists Header as its caption element.
 */
using System.Windows;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// Interaction logic for TeacherConfigWindow.xaml
    /// </summary>
    public partial class TeacherConfigWindow
    {
        public TeacherConfigWindow(Window owner)
            : base(false, owner)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
