/*
 * Lets the user pick a local printer driver, and the owning window's view model decides the route.
 * In a window whose DataContext is CartSystemPrinterPageViewModel, an .exe is launched and watched
 * until its main window closes, and then the parent model's OnLocalDriveChose is called. In that
 * same window, an .inf is installed for the configured printer through ICartSystemPrinterManager,
 * with a hint shown on failure. In any other window a .zip is chosen and passed to the control's
 * PrinterDriveConfigViewModel.
 */
using Microsoft.Win32;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.AfterSales
{
  public partial class PrinterDriveView : UserControl
  {
    public PrinterDriveView() => this.InitializeComponent();

    /// <summary>
    /// Win32 IsWindow returns true while the handle still names an existing window; used to poll
    /// for the installer window closing.
    /// </summary>
    [DllImport("user32", EntryPoint = "IsWindow")]
    private static extern bool IsWindow(IntPtr hWnd);

    private void ChooseLocalDrive(object sender, RoutedEventArgs e)
    {
      if (Window.GetWindow((DependencyObject) this).DataContext is CartSystemPrinterPageViewModel dataContext)
      {
        OpenFileDialog dlg = new OpenFileDialog()
        {
          Filter = "(*.exe;*.inf)|*.exe;*.inf",
          Multiselect = true
        };
        bool? nullable = dlg.ShowDialog();
        // Continues only when ShowDialog returned true; cancel (false), null, or an empty file
        // name all return.
        if ((nullable.GetValueOrDefault() == true ? (nullable.HasValue ? 1 : 0) : 0) == 0 || string.IsNullOrEmpty(dlg.FileName))
          return;
        // ToLower makes the extension check case-insensitive, so "SETUP.EXE" takes this branch.
        if (Path.GetExtension(dlg.FileName).ToLower().Equals(".exe"))
        {
          if (string.IsNullOrWhiteSpace(dlg.FileName))
            return;
          PrinterDriveView.RunPrinterDriver(dataContext, dlg.FileName);
        }
        else
        {
          // Returns early when the file isn't .inf, when the control's own DataContext isn't a
          // PrinterDriveConfigViewModel, or when InstallPrinterDriver succeeds; only a false
          // result reaches the hint.
          if (!Path.GetExtension(dlg.FileName).ToLower().Equals(".inf") || !(this.DataContext is PrinterDriveConfigViewModel configViewModel) || AppManager.Instance.GetManager<ICartSystemPrinterManager>().InstallPrinterDriver(configViewModel.PrinterName, dlg.FileName))
            return;
          AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("InstallPrinterDriverFail");
        }
      }
      else
      {
        OpenFileDialog openFileDialog = new OpenFileDialog()
        {
          Filter = "Zip Files|*.zip",
          Multiselect = true
        };
        bool? nullable = openFileDialog.ShowDialog();
        if ((!nullable.GetValueOrDefault() ? 0 : (nullable.HasValue ? 1 : 0)) == 0 || string.IsNullOrEmpty(openFileDialog.FileName) || !(this.DataContext is PrinterDriveConfigViewModel driveConfigViewModel))
          return;
        // Not awaited, so the click handler returns without waiting for the push to finish.
        driveConfigViewModel.PushLocalPrinterDriveAsync(openFileDialog.FileName);
      }
    }

    /// <summary>
    /// Runs on a thread-pool task so the polling below stays off the UI thread; exceptions are
    /// logged rather than rethrown.
    /// </summary>
    private static void RunPrinterDriver(
      CartSystemPrinterPageViewModel parentWindowDataContext,
      string fileName)
    {
      Task.Run((Func<Task>) (async () =>
      {
        try
        {
          Process printerProcess = new Process();
          printerProcess.StartInfo.FileName = fileName;
          // Process snapshot taken before Start, so the new process can be found afterwards by
          // comparing IDs.
          Process[] previousProcesses = Process.GetProcesses();
          // Start returns false when no new process is started; nothing is watched then.
          if (!printerProcess.Start())
            return;
          // Waits one second so the installer shows up in the process list and can create its main
          // window before the comparison.
          await Task.Delay(1000);
          Process afterProcess = null;
          Process[] processes = Process.GetProcesses();
          // Takes the first process whose Id was absent from the earlier snapshot; for example,
          // before {4, 8} and after {4, 8, 12} yields 12.
          for (int index1 = 0; index1 < processes.Length; ++index1)
          {
            bool existedBefore = false;
            for (int index2 = 0; index2 < previousProcesses.Length; ++index2)
            {
              if (processes[index1].Id == previousProcesses[index2].Id)
              {
                existedBefore = true;
                break;
              }
            }
            if (!existedBefore)
            {
              afterProcess = processes[index1];
              break;
            }
          }
          // With no new process, or one without a main window yet, the method ends without
          // notifying the parent model.
          if (afterProcess != null && afterProcess.MainWindowHandle != IntPtr.Zero)
          {
            // Checks once a second until the installer's window is gone, holding the pool thread
            // while the installer stays open.
            for (; PrinterDriveView.IsWindow(afterProcess.MainWindowHandle); Thread.Sleep(1000))
              ;
            // Marshalled onto MainDispatcher so the parent view model is updated on the dispatcher
            // thread.
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke((Action) (() => parentWindowDataContext.OnLocalDriveChose()));
          }
        }
        catch (Exception ex)
        {
          // Any failure in starting or watching the installer is logged with the full exception
          // text.
          Logger.WriteLineError(string.Format("Run add printer drive exception: {0}", ex));
        }
      }));
    }
  }
}
