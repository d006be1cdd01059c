/*
 * Touch panel scan image control whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Modules.RenderModule.View.Containers.TouchPanel
{
    /// <summary>
    /// Interaction logic for ScanImageControl.xaml
    /// </summary>
    public partial class ScanImageControlOnTouch
    {
        public ScanImageControlOnTouch()
        {
            InitializeComponent();
        }
    }
}
