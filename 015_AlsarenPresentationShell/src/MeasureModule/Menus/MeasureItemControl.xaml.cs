/*
 * Code-behind for a XAML-defined measure item control; it only loads its markup.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.Menus
{
    public partial class MeasureItemControl : UserControl
    {
        public MeasureItemControl()
        {
            this.InitializeComponent();
        }
    }
}
