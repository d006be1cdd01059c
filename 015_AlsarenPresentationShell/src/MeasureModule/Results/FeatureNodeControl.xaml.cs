/*
 * Code-behind that only builds the XAML-defined feature node view through InitializeComponent.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.Results
{
    /// <summary>
    /// FeatureNodeControl.xaml 的交互逻辑
    /// </summary>
    public partial class FeatureNodeControl : UserControl
    {
        public FeatureNodeControl()
        {
            InitializeComponent();
        }
    }
}
