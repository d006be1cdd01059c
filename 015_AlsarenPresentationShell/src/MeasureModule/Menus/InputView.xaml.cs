/*
 * Code-behind for an input view that marks every mouse-down it receives as handled. The bubbling
 * event therefore stops here, and ancestor handlers that skip handled events never see it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Alsaren.Presentation.Shell.MeasureModule.Menus
{
    /// <summary>
    /// Interaction logic for InputView.xaml
    /// </summary>
    public partial class InputView : UserControl
    {
        public InputView()
        {
            InitializeComponent();
        }
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            e.Handled = true;
        }
    }
}
