/*
 * Code-behind for the modal remark-editing window; the constructor loads the XAML and makes Header
 * its caption element.
 */
using vCloud.Windows.Views.Controls;
using System.Windows;

namespace vCloud.Windows.Views.AfterSales
{
  public partial class EditRemarkWindow : ModalWindow
  {
    public EditRemarkWindow()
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
