using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.Menus
{
    /// <summary>
    /// Interaction logic for OptionalView.xaml
    /// </summary>
    public partial class OptionalView : UserControl
    {
        /// <summary>
        /// The code-behind holds no logic; the view is defined by its XAML.
        /// </summary>
        public OptionalView()
        {
            InitializeComponent();
        }
    }
}
