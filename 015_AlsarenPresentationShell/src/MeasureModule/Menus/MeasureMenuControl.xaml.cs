/*
 * Code-behind for a XAML-defined measure menu control; it only loads its markup.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.Menus
{
    public partial class MeasureMenuControl : UserControl
    {
        public MeasureMenuControl()
        {
            this.InitializeComponent();
        }
    }
}
