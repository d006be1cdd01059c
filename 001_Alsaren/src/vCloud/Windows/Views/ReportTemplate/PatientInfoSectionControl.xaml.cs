/*
 * Code-behind for the patient information section editor, which does nothing beyond loading its
 * XAML.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// PatientInfoSectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class PatientInfoSectionControl : UserControl
    {
        public PatientInfoSectionControl()
        {
            InitializeComponent();
        }
    }
}
