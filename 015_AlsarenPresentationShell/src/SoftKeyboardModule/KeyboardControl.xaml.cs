/*
 * Code-behind for the keyboard user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.SoftKeyboardModule
{
    public partial class KeyboardControl : UserControl
    {
        public KeyboardControl()
        {
            InitializeComponent();
        }
    }
}
