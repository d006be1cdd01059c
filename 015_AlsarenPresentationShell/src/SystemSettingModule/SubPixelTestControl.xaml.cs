/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// Interaction logic for SubPixelTestControl.xaml
    /// </summary>
    public partial class SubPixelTestControl : UserControl
    {
        public SubPixelTestControl()
        {
            this.InitializeComponent();            
        }
    }
}
