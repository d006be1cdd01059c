/*
 * Code-behind for the modal patch-editing window; the constructor loads the XAML and registers
 * Header as the caption element.
 */
using vCloud.Windows.Views.Controls;
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.AfterSales
{
  public partial class EditPatchWindow : ModalWindow
  {
    public EditPatchWindow()
      : base(true, null)
    {
      this.InitializeComponent();
      this.CaptionElements = new FrameworkElement[1]
      {
        (FrameworkElement) this.Header
      };
    }
  }
}
