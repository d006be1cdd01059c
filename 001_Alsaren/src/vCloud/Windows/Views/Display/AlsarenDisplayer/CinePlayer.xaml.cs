/*
 * Code-behind for a XAML view that only loads its markup.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    public partial class CinePlayer
    {
        public CinePlayer()
        {
            InitializeComponent();
        }
    }
}
