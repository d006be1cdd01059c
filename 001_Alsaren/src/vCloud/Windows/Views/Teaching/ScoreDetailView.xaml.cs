/*
 * Code-behind that only builds the view declared in its XAML file.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// ScoreDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class ScoreDetailView
    {
        public ScoreDetailView()
        {
            InitializeComponent();
        }
    }
}
