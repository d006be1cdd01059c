/*
 * Code-behind for a modal printer-driver picker. Header serves as the caption area, and scrolling
 * the grid to its end asks the page view model for more rows. Closing the window disposes that
 * view model.
 */
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using vCloud.Windows.Views.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.AfterSales
{
  public partial class ChoosePrinterDriveWindow : ModalWindow
  {
    public ChoosePrinterDriveWindow()
      : base(true, null)
    {
      this.InitializeComponent();
      this.CaptionElements = new FrameworkElement[1]
      {
        (FrameworkElement) this.Header
      };
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
      if (!(this.DataContext is ChoosePrinterDrivePageViewModel dataContext))
        return;
      dataContext.Dispose();
    }

    private void DataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      // LoadMore runs only when the grid can scroll and its offset has reached ScrollableHeight; a
      // grid that fits its viewport never asks for more.
      if (!(e.OriginalSource is ScrollViewer originalSource) || originalSource.ScrollableHeight <= 0.0 || !originalSource.ScrollableHeight.Equals(originalSource.VerticalOffset) || !(this.DataContext is ChoosePrinterDrivePageViewModel dataContext))
        return;
      dataContext.LoadMore();
    }
  }
}
