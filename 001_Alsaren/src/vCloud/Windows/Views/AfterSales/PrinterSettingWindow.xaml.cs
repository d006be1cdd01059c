/*
 * Code-behind for the modal printer setting window. Header acts as the caption, and on closing the
 * page view model's running task is cancelled and the model disposed.
 */
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using vCloud.Windows.Views.Controls;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.AfterSales
{
  public partial class PrinterSettingWindow : ModalWindow
  {
    public PrinterSettingWindow()
      : base(true, null)
    {
      this.InitializeComponent();
      this.CaptionElements = new FrameworkElement[1]
      {
        (FrameworkElement) this.Header
      };
    }

    protected override async void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
      if (!(this.DataContext is PrinterSettingPageViewModel printerSettingPageViewModel))
        return;
      // Because OnClosing is async void, the caller continues at this await; the model is disposed
      // only once cancellation has finished.
      await printerSettingPageViewModel.CancelCurrentTask();
      printerSettingPageViewModel.Dispose();
    }
  }
}
