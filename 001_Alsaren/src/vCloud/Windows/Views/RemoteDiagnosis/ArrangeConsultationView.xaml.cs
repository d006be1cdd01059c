/*
 * Code-behind for a modal view that loads its XAML and then registers its Header element in
 * CaptionElements.
 */
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// ArrangeConsultationView.xaml 的交互逻辑
    /// </summary>
    public partial class ArrangeConsultationView
    {
        public ArrangeConsultationView() : base(true)
        {
            InitializeComponent();

            this.CaptionElements = new[]
            {
              this.Header
            };
        }

      
    }
}
