namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// TrainingAssessmentVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class TrainingAssessmentVideoView
    {
        public TrainingAssessmentVideoView()
        {
            // No code-behind logic; layout and bindings come from the XAML.
            InitializeComponent();
        }
    }
}
