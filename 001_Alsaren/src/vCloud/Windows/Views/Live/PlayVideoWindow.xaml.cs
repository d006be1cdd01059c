/*
 * Hosts a maximized live-video window that can record the stream it shows into local MP4 files.
 * The start button cycles through start, pause and continue by its label. Record creates the
 * recorder pusher on first use, and it writes into a per-account cache folder. The end button asks
 * for a target file, stops the pusher, copies the cached files out and deletes the folder. Closing
 * only hides the window: a running recording is stopped, its end is handed to the live manager on
 * a background task, and the pusher is disposed so the next start builds a new one.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
// using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Models; (declared by no version; nothing used from it)
using Alsaren.vCloud.Push.Configuration;
using vCloud.Windows.Helpers;
// using vCloud.Windows.Views.LiveUs; (declared by no version; nothing used from it)
using vCloud.Windows.Utilities;
using MessageBoxResult = Alsaren.vCloud.Common.Client.Shared.Common.Enums.MessageBoxResult;
using MultiLivePageViewModel = Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels.LivePageViewModel;

namespace vCloud.Windows.Views.Live
{
    /// <summary>
    /// PlayVideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PlayVideoWindow: BaseWindow
    {
        private bool _showed;
        private MultiLivePageViewModel _viewModel;
        /// <summary>
        /// Created on the first Record call, disposed and nulled in OnClosedRequest, so each
        /// showing of the window can get a fresh pusher.
        /// </summary>
        private ILivePusher _liveRecord;

        private readonly IPlatformManager _platformManager;
        private readonly IUIManager _uiManager;
        private readonly ISystemManager SystemManager;
        protected readonly ILiveUSManager LiveUsManager;
        /// <summary>
        /// Folder the recorder writes into; SaveRecordVideo deletes it after a save, and Record
        /// creates it again on each start.
        /// </summary>
        private string _recordFolderCachePath;
        private string _recordFolderSavePath;
        /// <summary>
        /// Passed unchanged as the size argument of SetRecordParameter.
        /// </summary>
        private int _maxSize;
        /// <summary>
        /// Local start time as a 14-digit yyyyMMddHHmmss string; it names the default save file and
        /// is handed to EndRecordingAtTheEndOfLive.
        /// </summary>
        private string _startRecordTime;

        public PlayVideoWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
            NeedShowOnSecondaryScreen = true;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            SystemManager = AppManager.Instance.GetManager<ISystemManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            LiveUsManager = AppManager.Instance.GetManager<ILiveUSManager>();
            _recordFolderCachePath =Path.Combine(_platformManager.AccountIdFolder, "LiveRecorder");
            _maxSize = 819200;
            //添加播放器
            var player = new MultiUsLivePlayerView()
            {
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black),
            };
            //添加播放器
            player.SetValue(System.Windows.Controls.Grid.ColumnProperty, 0);
            // The player is built in code and placed in column 0 of PlayerGrid.
            PlayerGrid.Children.Add(player);
        }

        protected override void DoShow()
        {
            // An already visible window is only restored from minimized and focused, and
            // base.DoShow is skipped for it.
            if (Visibility == Visibility.Visible)
            {
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Maximized;
                }

                Focus();//显示到前台
                return;
            }

            //有些返回之后不能设置最大化
            WindowState = WindowState.Maximized;
            base.DoShow();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Every close is cancelled so the instance survives; hiding and cleanup happen in
            // OnClosedRequest instead.
            e.Cancel = true;
        }

        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Hide();
                if (_liveRecord != null)
                {
                    // A recording still running on close is stopped without the save dialog, so
                    // its files stay in the cache folder whose path goes to the live manager.
                    if (_viewModel.IsRecording)
                    {
                        _viewModel.IsRecording = false;
                        StopRecord();
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            LiveUsManager.EndRecordingAtTheEndOfLive(_recordFolderCachePath, _startRecordTime);
                        });
                    }
                    _liveRecord.Dispose();
                    _liveRecord = null;
                }
               
            }));
        }

        private void PlayVideoWindow_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext of any other type leaves the previously stored view model in place.
            if (DataContext is MultiLivePageViewModel)
            {
                _viewModel = DataContext as MultiLivePageViewModel;
            }

            UpdateLayout();//更新可视树
        }

        private void PlayVideoWindow_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //因为现场需要设置常亮 
            AppManager.Instance.GetManager<IPlatformManager>().LockScreenBright = (bool)e.NewValue;
        }

        private void BaseWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1 && DataContext is MultiLivePageViewModel mlivePageViewModel)
            {
                // Reads player 0 directly, so at least one live player must exist when F1 is
                // pressed.
                if (mlivePageViewModel.LiveArea.LivePlayers[0].IsLive)
                {
                    var urlRequest = AppManager.Instance.GetManager<ILiveUSManager>().GetUrlFromRequest(string.Empty, mlivePageViewModel.LiveArea.LivePlayers[0].Terminal.Id, Alsaren.vCloud.Protocol.Infrastructures.LoginSource.PC, Alsaren.vCloud.Protocol.Infrastructures.FeatureSource.Doctor);
                    // WriteAllLines overwrites any earlier file of the same translated name on the
                    // desktop.
                    File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\" +TranslateHelper.Translate("VideoLink")+ ".txt", urlRequest);
                }
            }
        }

        private void StartRecord_Click(object sender, RoutedEventArgs e)
        {
            // The button label doubles as the recording state, cycling through StartRecord, Pause
            // and Continue. Compared as text: the markup's caption is another string instance.
            if (StartRecord.Content as string == TranslateHelper.Translate("StartRecord"))
            {
                Record();
            }
            else
            {
                PauseRecord();
            }
        }

        private void EndRecord_Click(object sender, RoutedEventArgs e)
        {
            // Answering No leaves the recording running untouched.
            if (_uiManager.ShowMessageBox("Warning", "AreYouSureToEndRecording", MessageBoxButtonEnum.YesNo, this) == MessageBoxResult.Yes)
            {
                SaveRecordVideo();
            }
        }

        private void Record()
        {
            _viewModel.IsRecording = true;
            // Shows the indicator panel and resets its dot to the animated, not-paused state.
            IsRecording(true);
            if (_liveRecord == null)
            {
                var service = _platformManager?.LivePlayManager;
                var audioDeviceSetting = SystemManager.GetParameter<EnumStringParameter>("SystemMIC");
                AudioDeviceInfo device;
                // With no SystemMIC setting the first microphone is used; otherwise the one whose
                // Id matches it, which leaves device null when none matches.
                if (string.IsNullOrEmpty(audioDeviceSetting?.Value))
                {
                    device = _platformManager.DeviceManager?.MicDevices.FirstOrDefault();
                }
                else
                {
                    device = _platformManager.DeviceManager?.MicDevices.FirstOrDefault(c => c.Id == audioDeviceSetting?.Value);
                }

                // Falls back to -1 when there is no DeviceManager.
                var audioIndex = _platformManager.DeviceManager?.MicDevices.IndexOf(device) ?? -1;

                var hWnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                _liveRecord = service.CreateRecorderPusher(string.Empty, audioIndex, hWnd);
            }

            // The cache folder is recreated here because a completed save deletes it.
            if (!Directory.Exists(_recordFolderCachePath))
            {
                Directory.CreateDirectory(_recordFolderCachePath);
            }
            // Parameters are set on every start, not only when the pusher is created, so a pusher
            // reused after a save writes into the recreated folder.
            _liveRecord.SetRecordParameter(_recordFolderCachePath, _maxSize, "LiveRecord", false);
            _liveRecord.Record();
            _startRecordTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            EndRecord.IsEnabled = true;
            // With the label now Pause, the next click of the start button goes to PauseRecord.
            StartRecord.Content = TranslateHelper.Translate("Pause");
        }

        private void PauseRecord()
        {
            // The first branch pauses the pusher and shows the static dot; the second resumes it
            // and shows the animated dot. Each swaps the label so the next click takes the other
            // branch.
            if (StartRecord.Content == TranslateHelper.Translate("Pause"))
            {
                _liveRecord?.PauseRecord(true);
                OnIsPauseRecord(true);
                StartRecord.Content = TranslateHelper.Translate("Continue");
            }
            else if (StartRecord.Content == TranslateHelper.Translate("Continue"))
            {
                _liveRecord?.PauseRecord(false);
                OnIsPauseRecord(false);
                StartRecord.Content = TranslateHelper.Translate("Pause");
            }
        }

        private void IsRecording(bool isRecording)
        {
            // Runs through the main dispatcher so callers on any thread can change the indicator.
            _platformManager.MainDispatcher.Invoke(new Action(() =>
            {
                if (isRecording)
                {
                    LiveRecordWindow.Visibility = Visibility.Visible;
                    OnIsPauseRecord(!isRecording);
                }
                else
                {
                    LiveRecordWindow.Visibility = Visibility.Collapsed;
                }
            }));
        }

        private void OnIsPauseRecord(bool obj)
        {
            _platformManager.MainDispatcher.Invoke(new Action(() =>
            {
                // True means paused: the static dot replaces the animated one.
                if (obj)
                {
                    EllipseAction.Visibility = Visibility.Collapsed;
                    EllipseStatic.Visibility = Visibility.Visible;
                }
                else
                {
                    EllipseAction.Visibility = Visibility.Visible;
                    EllipseStatic.Visibility = Visibility.Collapsed;
                }
            }));
        }


        //保存录制视频
        private void SaveRecordVideo()
        {
            try
            {
                var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                // Opens in the folder of the last confirmed save, or on the desktop when none has
                // been stored.
                saveFileDialog.InitialDirectory = string.IsNullOrEmpty(LiveUsManager.ExportFilePath) ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop) : LiveUsManager.ExportFilePath;
                var video = TranslateHelper.Translate("Live") + "_" + _startRecordTime;
                saveFileDialog.DefaultExt = ".mp4";
                saveFileDialog.FileName = video;
                saveFileDialog.Filter = "mp4 (.mp4)|*.mp4";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // A drive with less than 1 GiB free shows a notice and then reopens the dialog
                    // recursively. The return keeps this outer call from using the rejected path,
                    // and the inner call does the save and the deletion.
                    if (!CheckHardDisk(saveFileDialog.FileName))
                    {
                        if (_uiManager.ShowMessageBox("Prompt", "InsufficientHardDiskSpace", MessageBoxButtonEnum.Ok, this) == MessageBoxResult.Ok)
                        {
                            SaveRecordVideo();
                            return;
                        }
                    }

                    video = saveFileDialog.FileName;
                    _recordFolderSavePath = Path.GetDirectoryName(saveFileDialog.FileName);
                    LiveUsManager.ExportFilePath = _recordFolderSavePath;
                }
                else
                {
                    return;
                }

                // Recording stops only once the dialog was confirmed.
                StopRecord();
                // The copy is skipped when the chosen folder is the cache folder itself.
                if (!string.IsNullOrEmpty(_recordFolderSavePath) && _recordFolderSavePath != _recordFolderCachePath)
                {
                    // Files are copied in the order FileComparer sorts them.
                    var files = GetFileNames(_recordFolderCachePath);
                    int num = 1;
                    foreach (var file in files)
                    {
                        // For a single file, video is the full path from the dialog; Path.Combine
                        // returns a rooted second argument as is, so the file lands exactly at the
                        // chosen path.
                        var videoName = video;
                        if (files.Length > 1)
                        {
                            // With several files each gets a numbered name in the chosen folder:
                            // for clip.mp4 and two files, clip_1.mp4 then clip_2.mp4. Copy
                            // overwrites existing files.
                            videoName = Path.GetFileNameWithoutExtension(video) + "_" + num + ".mp4";
                            num++;
                        }
                        var finalFilePath = Path.Combine(_recordFolderSavePath, videoName);
                        File.Copy(file, finalFilePath, true);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"PlayVideoWindow SaveRecordVideo ex:{e}");
                return;
            }

            // The cache folder is deleted after every confirmed save but one that threw, which
            // leaves the recording in it. It sits outside the try, so a failure here propagates.
            Directory.Delete(_recordFolderCachePath, true);
        }

        private string[] GetFileNames(string recordFolderCachePath)
        {
            // Throws when the folder does not exist; it lists only files at its top level and
            // returns their full paths.
            DirectoryInfo directoryInfo = new DirectoryInfo(recordFolderCachePath);
            FileComparer fileComparer = new FileComparer();
            FileInfo[] fileInfos = directoryInfo.GetFiles();
            Array.Sort(fileInfos, fileComparer);
            return fileInfos.Select(f => f.FullName).ToArray();
        }

        private async void StopRecord()
        {
            // Needs a pusher; both callers only reach this after Record has created one.
            _liveRecord.StopRecord();
            // Restoring the StartRecord label sends the next click of the start button back to
            // Record.
            StartRecord.Content = TranslateHelper.Translate("StartRecord");
            EndRecord.IsEnabled = false;
            _viewModel.IsRecording = false;
            IsRecording(false);
        }
        public bool CheckHardDisk(string selectPath)
        {
            //检测硬盘容量
            string strLocHardDisk = selectPath.Substring(0, 1) + @":\";

            long freeSpace = 0;
            System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
            foreach (var drive in drives)
            {
                if (drive.Name == strLocHardDisk)
                {
                    // Integer division truncates to whole GiB: 1.5 GiB free gives 1 and passes,
                    // 900 MiB gives 0 and fails.
                    freeSpace = (long)(drive.TotalFreeSpace / (1024 * 1024 * 1024));
                }
            }
            //判断剩余容量是否够用
            if (freeSpace >= 1)
            {
                return true;
            }
            return false;
        }
    }
}
