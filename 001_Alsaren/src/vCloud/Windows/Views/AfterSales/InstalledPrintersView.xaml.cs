/*
 * Code-behind for the installed-printers user control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.AfterSales
{
  public partial class InstalledPrintersView : UserControl
  {
    public InstalledPrintersView() => this.InitializeComponent();
  }
}
