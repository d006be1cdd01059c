/*
 * Code-behind that only builds the view declared in its XAML file.
 */
namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// MutualEvaluationView.xaml 的交互逻辑
    /// </summary>
    public partial class MutualEvaluationView
    {
        public MutualEvaluationView()
        {
            InitializeComponent();
        }
    }
}
