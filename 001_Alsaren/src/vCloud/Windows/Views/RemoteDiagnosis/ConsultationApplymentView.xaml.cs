/*
 * Code-behind for a modal view that loads its XAML and then registers its Header element in
 * CaptionElements.
 */
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// ConsultationApplymentView.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultationApplymentView
    {
        public ConsultationApplymentView() : base(true)
        {
            InitializeComponent();

            CaptionElements = new[]
            {
                this.Header
            };
        }
    }
}
