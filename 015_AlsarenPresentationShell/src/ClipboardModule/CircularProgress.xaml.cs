/*
 * Code-behind for a user control that only loads its XAML markup in the constructor and adds no
 * state or behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Alsaren.Presentation.Shell.ClipboardModule
{
    /// <summary>
    /// Interaction logic for CircularProgress.xaml
    /// </summary>
    public partial class CircularProgress : UserControl
    {
        public CircularProgress()
        {
            InitializeComponent();

            
        }

    }
}
