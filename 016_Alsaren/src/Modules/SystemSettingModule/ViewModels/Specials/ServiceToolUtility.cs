/*
 * Copies the application's log folder to a USB drive while a progress wizard is shown. DownloadLog
 * looks up a USB volume and starts the wizard. Once the wizard has started, it launches a
 * cancelable task whose context holds the USB root, and the wizard's Cancel button cancels that
 * task. The task copies each file in the log file's directory into a same-named folder on the
 * drive and reports progress to the wizard. It lists per-file failures in a message box, and
 * OnTaskFinished closes the wizard with either a normal close or a message.
 */
using System;
using System.IO;
using System.Windows.Threading;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Devices;
using Alsaren.Services.StorageVolumeService.Enums;
using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
   public class ServiceToolUtility
    {
       private TaskProxy _downLoadLogTask;

       public void DownloadLog()
       {
           IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
           DriveInfo usbDrive = deviceManager.RetrieveStorageVolume(StorageVolumeType.USB);
           // With no USB volume found, nothing happens and no message is shown.
           if (usbDrive != null)
           {
               ITaskManager taskManager = ServiceManager.Instance.GetService<ITaskManager>();
               // The task is started only from the wizard-started callback, so _downLoadLogTask
               // stays null until then; the Cancel handler checks for that.
               Action wizardStarted = () => _downLoadLogTask = taskManager.StartNewTaskProxy("DownloadLogos", CancelableCopyLogFiles, OnTaskFinished, new TaskContext(usbDrive.RootDirectory.FullName));

               IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
               wizardManager.Startup("Download", "ServiceTool.DownloadingLogFile", wizardStarted, Double.NaN,
                   new WizardButton(WizardButtonEnum.Cancel, OnWizardCancelExport));
           }
       }

       private void OnWizardCancelExport()
       {
           if (_downLoadLogTask != null)
               _downLoadLogTask.Cancel();
       }

       /// <summary>
       /// Carries the destination root for the copy task. The constructor argument is the USB
       /// drive's root directory path.
       /// </summary>
       private class TaskContext
       {
           public TaskContext(string category)
           {
               TargetDirectory = category;
           }

           public string TargetDirectory { get; private set; }
       }

        private void CancelableCopyLogFiles(TaskProxy taskProxy)
        {
            // The Tag holds the TaskContext created in DownloadLog.
            TaskContext ctx = (TaskContext)taskProxy.Tag;
            string destPath = ctx.TargetDirectory;
            string failedFiles = string.Empty;
            try
            {
                IHostManager hostManager = ServiceManager.Instance.GetService<IHostManager>();
                if (hostManager != null)
                {
                    hostManager.DumpPCIEStatus(false);
                }

                // The copy source is the directory that contains the configured log file, not the
                // file alone. An empty or invalid setting makes the following path calls throw,
                // which ends in the generic failure below.
                string strFileName = ServiceManager.AppSettings("logFileName", string.Empty);

                DirectoryInfo dir = Directory.GetParent(strFileName);
                // Files land in a folder on the drive named after the log directory. For example,
                // a log directory named Logs becomes <usb root>\Logs.
                string sDestPath = Path.Combine(destPath, dir.Name);

                if (!Directory.Exists(sDestPath))
                {
                    Directory.CreateDirectory(sDestPath);
                }

                // Flushing first puts pending log lines into the files before they are copied.
                Logger.Flush();

                // Only files directly in the folder are listed; subfolders are not copied.
                string[] files = Directory.GetFiles(dir.FullName);

                // Progress is reported before and after each file. With 4 files the steps are 0,
                // 25, 25, 50 and so on up to 100. An empty folder skips the loop, so there is no
                // division by zero, and 100 is still sent at the end.
                double sumTask = files.Length;
                double currentTask = 0;
                foreach (string file in files)
                {
                    // A cancel request surfaces between files. The catch below rethrows
                    // OperationCanceledException unchanged, so it is not turned into the generic
                    // failure message.
                    _downLoadLogTask.ThrowIfCancellationRequested();
                    TriggerProgressChangedEvent((int)((currentTask / sumTask) * 100));
                    if (File.Exists(file))
                    {
                        try
                        {
                            string fileToCopy = Path.Combine(sDestPath, Path.GetFileName(file));
                            // FileMode.Create overwrites an earlier copy, and the buffer is 1 <<
                            // 16 = 65536 bytes. WriteThrough asks the OS to write through its
                            // cache to the drive.
                            using (FileStream streamwriter = new FileStream(fileToCopy, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 1 << 16, FileOptions.WriteThrough))
                            {
                                // FileShare.ReadWrite lets the file be opened even while the
                                // logger still holds it open for writing.
                                using (FileStream streamreader = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                {
                                    // The whole file is read into one buffer sized to its length
                                    // and written out in a single call.
                                    byte[] buffer = new byte[streamreader.Length];
                                    streamreader.Read(buffer, 0, buffer.Length);
                                    streamwriter.Write(buffer, 0, buffer.Length);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one file is logged and recorded, and the loop continues
                            // with the next file.
                            Logger.WriteLineError("CopyLogFile error:{0}.", ex);
                            // Failed names are collected without extensions, one per line, for the
                            // message box below.
                            failedFiles += (Path.GetFileNameWithoutExtension(file) + "\r\n");
                        }
                    }
                    TriggerProgressChangedEvent((int)(++currentTask / sumTask * 100));
                }
            }
            catch (OperationCanceledException)
            {
                // It is cancelled by user.
                throw;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ServiceToolUtility.CancelableCopyLogFiles failed, error:{0}.", ex);
                string msg = TranslateHelper.Translate("ServiceTool.FailedToDownloadLogo", true, false);
                // Any other error replaces the original exception with a translated message. The
                // task then faults, and OnTaskFinished shows that text.
                throw new Exception(msg);
            }
            if (failedFiles != string.Empty)
            {
                // The failure list is shown through the main dispatcher at idle priority, and the
                // task then goes on to report 100.
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate()
                    {
                        IMessageBoxService mb = ServiceManager.Instance.GetService<IMessageBoxService>();
                        mb.ShowMessageBox("Error", "Failed to copy following files: " + failedFiles, MessageBoxButtonEnum.OK, false);
                    });
            }
            TriggerProgressChangedEvent(100);
        }

       /// <summary>
       /// A canceled or faulted task closes the wizard with a message. By default this is the
       /// resource key for cancellation; if the task carries an exception, its inner exception's
       /// message is preferred, which for a failed copy is the translated text. The second Close
       /// argument is true for cancellation and false for a fault.
       /// </summary>
       protected virtual void OnTaskFinished(TaskProxy taskProxy)
       {

           Logger.WriteLineInfo("Task {0} runs finished.", taskProxy.Name);
           IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
           using (wizardManager.ClosingWizard())
           { 
               if(taskProxy.IsCanceled||taskProxy.IsFaulted)
               {

                   string message = "OperationCancelledMessagePrefix";
                   if (taskProxy.Task.Exception!=null)
                   {
                       message = taskProxy.Task.Exception.Message;
                       Exception inner = taskProxy.Task.Exception.InnerException;
                       if (inner != null)
                           message = inner.Message;
                       Logger.WriteLineError("{0}", taskProxy.Task.Exception);
                   }
                   wizardManager.Close(message, !taskProxy.IsFaulted);
               }
               else
               {
                   wizardManager.Close();
               }

           }
       }

       private void TriggerProgressChangedEvent(int progressPercentage)
       {
           IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
           wizardManager.UpdateProgress(progressPercentage);
       }
    }
}
