/*
 * Code-behind that only builds the XAML-defined fetus node view through InitializeComponent.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.Results
{
    /// <summary>
    /// FetusNodeControl.xaml 的交互逻辑
    /// </summary>
    public partial class FetusNodeControl : UserControl
    {
        public FetusNodeControl()
        {
            InitializeComponent();
        }
    }
}
