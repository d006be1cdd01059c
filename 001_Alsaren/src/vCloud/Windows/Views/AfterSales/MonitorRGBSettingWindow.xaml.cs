/*
 * Code-behind for the modal monitor RGB setting window. Header acts as the caption, and on closing
 * the page view model's current task is cancelled before the model is disposed.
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
  public partial class MonitorRGBSettingWindow : ModalWindow
  {
    public MonitorRGBSettingWindow()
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
      if (!(this.DataContext is MonitorRGBSettingPageViewModel pageViewModel))
        return;
      // OnClosing is async void, so the caller continues at this await; Dispose runs only after
      // cancellation completes.
      await pageViewModel.CancelCurrentTask();
      pageViewModel.Dispose();
    }
  }
}
