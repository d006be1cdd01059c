/*
 * Exports the selected exams to a user-chosen folder as a zip, in two stages. The button click
 * records the selected exam ids and the destination in `_exportPath`, raises "downloading",
 * disables the button and runs the view model's `SaveCommand`. The second stage runs when the
 * manager raises `ExamDataDownLoaded` with the cache folders. On a worker thread and under
 * `_exportDataLock`, the handler converts those folders into a timestamped subfolder, zips it and
 * deletes it. It then resets the button and every selection flag on the UI thread, shows a hint
 * and raises "downloaded". A non-empty `_exportPath` marks an export in progress and blocks
 * further clicks until the handler clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Upgrade;
using vCloud.Windows.FFmpeg;
using vCloud.Windows.Utilities;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Interaction logic for ExamDatasView.xaml
    /// </summary>
    public partial class ExamDatasView : UserControl
    {
        /// <summary>
        /// Resolved once in the constructor; its `ExamDataDownLoaded` event drives the second stage
        /// of the export and `RaiseDownloadingEvent` reports progress back.
        /// </summary>
        private readonly IExamDataManager _examDataManager;
        /// <summary>
        /// Destination folder chosen in the dialog; while non-empty, clicks on the export button
        /// are ignored.
        /// </summary>
        private string _exportPath;
        /// <summary>
        /// Ids of the exams selected at click time, handed to the converter when the download event
        /// arrives.
        /// </summary>
        private List<string> _selectedExamIds;
        private const string FileFolder = "FenritorImages";
        /// <summary>
        /// Serialises `ExamDataDownLoaded` handlers, since each runs on its own thread-pool task
        /// and they share `_exportPath` and the file system.
        /// </summary>
        private object _exportDataLock;

        public ExamDatasView()
        {
            InitializeComponent();
            _exportDataLock = new object();

            _examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
            _examDataManager.ExamDataDownLoaded += ExamDataDownLoaded;
        }

        /// <summary>
        /// Builds a log string by prefixing each item with ";", e.g. {"a","b"} gives ";a;b"; an
        /// empty sequence gives an empty string.
        /// </summary>
        private string GetExportedStr(IEnumerable<string> e)
        {
            var exported = string.Empty;
            foreach (var exam in e)
            {
                exported += ";" + exam;
            }

            return exported;
        }

        /// <summary>
        /// The body runs inside `Task.Run`, off the UI thread, so every touch of `ImageSaveButton`
        /// or `DataContext` goes through `Dispatcher.Invoke`.
        /// </summary>
        private async void ExamDataDownLoaded(object sender, IEnumerable<string> e)
        {
            await Task.Run(() =>
            {
                lock(_exportDataLock)
                {
                    var uiManager = AppManager.Instance.GetManager<IUIManager>();
                    try
                    {
                        Logger.WriteLineInfo($"Exam data downloaded, begin to export the local cache {GetExportedStr(e)}");
                        // An empty path means no click started an export, so only the button is
                        // restored and "downloaded" is raised.
                        if (!string.IsNullOrEmpty(_exportPath))
                        {
                            // All downloaded folders must hold at least one file, otherwise the
                            // export is reported as failed.
                            if (ValidateCandidatesFolder(e))
                            {
                                // The name has a second-resolution timestamp, so two exports to
                                // the same place within one second collide; the existing folder is
                                // removed first.
                                var exportFolder = Path.Combine(_exportPath, $"FenritorImages_{DateTime.Now:yyyy-MM-dd-HHmmss}");
                                Logger.WriteLineInfo($"Exporting the select lorvizo image");
                                if (Directory.Exists(exportFolder))
                                    DeleteTempFiles(exportFolder);
                                Directory.CreateDirectory(exportFolder);
                                // Converts the cached exam data into the export folder, restricted
                                // by the ids captured at click time.
                                DatToMpeg4Converter.ConvertToFMPeg(e, exportFolder, _selectedExamIds);

                                var zipName = $"{exportFolder}.zip";
                                if (File.Exists(zipName))
                                    File.Delete(zipName);
                                // `Invoke` is synchronous, so the "Packaging" label is set before
                                // the pause and the zip step start.
                                Dispatcher.Invoke(new Action(() => { ImageSaveButton.Content = TranslateHelper.Translate("Packaging"); }));
                                Thread.Sleep(1000);
                                // Any FFmpeg process is shut down after a one-second wait and
                                // before the folder is zipped.
                                FFmpegService.ForceCloseFFmpegIfStillAlive();
                                Logger.WriteLineInfo("Export packaging");
                                // The zip sits next to the export folder with the same name plus
                                // ".zip"; the folder is then deleted so only the archive remains.
                                ZipHelper.Zips(exportFolder, zipName);
                                DeleteTempFiles(exportFolder);
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    ImageSaveButton.Content = TranslateHelper.Translate("Export");
                                    ImageSaveButton.IsEnabled = true;
                                    // Clears every `IsSelected` flag across child groups, both
                                    // carotid groups and plain exam data; each collection is
                                    // null-checked because any of them may be absent.
                                    foreach (var groupViewModel in (DataContext as ExamDatasViewModel).Groups)
                                    {
                                        var follwerGroups = groupViewModel?.ChildGroups;
                                        if (follwerGroups != null)
                                            foreach (var g in follwerGroups)
                                            {
                                                g.IsSelected = false;
                                            }

                                        if (groupViewModel?.RightCarotidGroup?.ExamDatas != null)
                                            foreach (var right in groupViewModel?.RightCarotidGroup?.ExamDatas)
                                            {
                                                right.IsSelected = false;
                                            }

                                        var leftDatas = groupViewModel?.LeftCarotidGroup?.ExamDatas;
                                        if (leftDatas != null)
                                            foreach (var left in leftDatas)
                                            {
                                                left.IsSelected = false;
                                            }

                                        var examDatas = groupViewModel?.ExamDatas;
                                        if (examDatas != null)
                                            foreach (var examData in examDatas)
                                            {
                                                examData.IsSelected = false;
                                            }
                                    }
                                }));

                                uiManager.ShowHintMessage(TranslateHelper.Translate("ExportSuccess"));
                                // Reporting "downloaded" and clearing `_exportPath` lets the next
                                // click start a new export.
                                _examDataManager.RaiseDownloadingEvent("downloaded");
                                _exportPath = string.Empty;
                            }
                            else
                            {
                                // On the validation failure path the button and `_exportPath` are
                                // reset on the UI thread before the failure hint is shown.
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    ImageSaveButton.Content = TranslateHelper.Translate("Export");
                                    ImageSaveButton.IsEnabled = true;
                                    _exportPath = string.Empty;
                                }));
                                uiManager.ShowHintMessage(TranslateHelper.Translate("ExportRemoteImageFailed"));
                                _examDataManager.RaiseDownloadingEvent("downloaded");
                                _examDataManager.RaiseDownloadingEvent("downloaded");
                            }
                        }
                        else
                        {
                            Logger.WriteLineInfo("Exporting selected images failed since no output path.");
                            Dispatcher.Invoke(new Action(() =>
                            {
                                ImageSaveButton.Content = TranslateHelper.Translate("Export");
                                ImageSaveButton.IsEnabled = true;
                            }));

                            _examDataManager.RaiseDownloadingEvent("downloaded");
                        }

                        Logger.WriteLineInfo("Start image exporting end");
                    }
                    catch (Exception exception)
                    {
                        // Any failure, including a missing cache folder thrown by
                        // `Directory.GetFiles`, ends here: the button is restored, the path
                        // cleared, and "downloaded" raised.
                        Logger.WriteLineInfo($"Error happend when exporting remote images {exception}");
                        Dispatcher.Invoke(new Action(() =>
                        {
                            ImageSaveButton.Content = TranslateHelper.Translate("Export");
                            ImageSaveButton.IsEnabled = true;
                            _exportPath = string.Empty;
                        }));
                        uiManager.ShowHintMessage(TranslateHelper.Translate("ExportRemoteImageFailed"));
                        _examDataManager.RaiseDownloadingEvent("downloaded");
                    }
                }
            });
        }
        
        /// <summary>
        /// Returns false at the first folder with no files and true for an empty sequence;
        /// `Directory.GetFiles` throws for a folder that does not exist.
        /// </summary>
        private bool ValidateCandidatesFolder(IEnumerable<string> e)
        {
            foreach (var f in e)
            {
                string[] fileNames = Directory.GetFiles(f);
                if (fileNames == null || fileNames.Count() == 0)
                {
                    Logger.WriteLineError($"Has no files while exporting lorvizo image from cache folder {f}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Deletes only the top-level files and then the folder; `Directory.Delete` is
        /// non-recursive, so a subfolder makes it throw, which is logged and returns false.
        /// </summary>
        private bool DeleteTempFiles(string tempPath)
        {
            try
            {
                var files = Directory.GetFiles(tempPath);
                foreach (var f in files)
                {
                    File.Delete(f);
                }

                Directory.Delete(tempPath);
                return true;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"Exception happened while delte temp files{exception}");
                return false;
            }
        }

        private void ImageSaveButton_Click(object sender, RoutedEventArgs e)
        {
            // An export is still pending.
            if (!string.IsNullOrEmpty(_exportPath))
                return;

            if (DataContext is ExamDatasViewModel viewModel)
            {
                // Top-level exam data is checked first; child groups are searched only if nothing
                // is selected there, so one selected top-level item and one selected child item
                // export only the top-level one.
                var exams = viewModel.Groups.SelectMany(g => g.ExamDatas).Where(d => d.IsSelected);
                if (exams == null || exams.Count() == 0)
                    exams = viewModel.Groups.SelectMany(g => g.ChildGroups.SelectMany(x => x.ExamDatas))
                        .Where(d => d.IsSelected);
                if (exams == null || exams.Count() == 0)
                {
                    AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("SelectOneExamData");
                    return;
                }

                // `ToList` fixes the ids now, before the dialog and the later download, instead of
                // re-running the deferred query.
                _selectedExamIds = exams.Select(c => c.Id).ToList();

                var folderBrowser = new FolderBrowserDialog();
                var result = folderBrowser.ShowDialog();
                // Cancelling the dialog leaves `_exportPath` empty and raises nothing, so the view
                // stays idle.
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    Logger.WriteLineInfo("Start image exporting");
                    _examDataManager.RaiseDownloadingEvent("downloading");
                    ImageSaveButton.Content = TranslateHelper.Translate("LogExporting");
                    ImageSaveButton.IsEnabled = false;
                    // The path must be set before `SaveCommand` runs, because the download handler
                    // treats an empty path as "no export requested".
                    _exportPath = folderBrowser.SelectedPath;
                    viewModel.SaveCommand.Execute(null);
                }
            }
        }
    }
}
