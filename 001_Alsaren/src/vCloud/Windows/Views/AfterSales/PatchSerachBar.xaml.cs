/*
 * Code-behind for the PatchSerachBar user control; it only loads its XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.AfterSales
{
  public partial class PatchSerachBar : UserControl
  {
    public PatchSerachBar() => this.InitializeComponent();
  }
}
