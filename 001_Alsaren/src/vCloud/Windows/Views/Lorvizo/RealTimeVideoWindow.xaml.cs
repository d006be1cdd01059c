/*
 * Shows a live video feed in a maximized window and lets the user save still images or record
 * video from it. Each time visibility changes, the window rebinds to the RealTimeVideoViewModel in
 * DataContext and reloads four shortcut settings. Every frame the view model raises goes both to
 * the shared LocalModeRecordingManager and into a WriteableBitmap painted on the UI thread.
 * Snapshots read that bitmap's back buffer, so capture and recording need at least one painted
 * frame. Closing only hides the window, so the same instance and its subscriptions are reused on
 * the next show.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.RemoteDiagnosis;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using vCloud.Windows.Views.Controls;
using Alsaren.vCloud.Push.Configuration;

namespace vCloud.Windows.Views.Lorvizo
{
    public partial class RealTimeVideoWindow : ModalWindow
    {
        /// <summary>
        /// Lock object taken around each frame paint in HandleBigImageData while the bitmap is
        /// replaced or written.
        /// </summary>
        private readonly object _playcanvas = new object();
        private IPlatformManager _platformManager;
        private IUIManager _uiManager;
        private ISystemManager _systemManager;
        /// <summary>
        /// Bitmap last installed as PlayerCanvas.Source; it stays null until the first valid frame,
        /// and CaptureImage and RecordVideoMethod read null as no data yet.
        /// </summary>
        private WriteableBitmap _writeableBitmap;
        private RealTimeVideoViewModel _viewModel;
        /// <summary>
        /// Key names compared with Key.ToString() in ModalWindow_KeyDown; the next two hold
        /// "SwitchLeft" or "SwitchRight" values that ImageAcquisition matches. All four are
        /// reloaded on each visibility change.
        /// </summary>
        private string LeftKeySetting;
        private string RightKeySetting;
        private string SingleFrameAcquisitionSwitch;
        private string VideoCaptureSwitchShortcutKey;
        public RealTimeVideoWindow() : base(true)
        {
            InitializeComponent();
            this.CaptionElements = new[] { this.Header };
            this.NeedShowOnSecondaryScreen = true;
            this._platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            this._uiManager = AppManager.Instance.GetManager<IUIManager>();
            this._systemManager = AppManager.Instance.GetManager<ISystemManager>();
            // Any recording end, whatever stopped it, resets the record button label through
            // OnEndRecord.
            LocalModeRecordingManager.Instance.OnEndRecord += OnEndRecord;
        }

        /// <summary>
        /// 录制结束
        /// </summary>
        /// <param name="e"></param>
        private void OnEndRecord(object sender, bool e)
        {
            // Invoke moves the label change onto this window's UI thread, whichever thread raises
            // the event.
            this.Dispatcher.Invoke(() =>
            {
                this.RecordVideo.Content = TranslateHelper.Translate("StartVideoCollection");
            });
        }

        /// <summary>
        /// Stops any recording in progress on the shared recording manager; this class never calls
        /// it itself.
        /// </summary>
        public void UnInit()
        {
            LocalModeRecordingManager.Instance.StopRecord();
        }

        private void ModalWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old view model is unhooked before rebinding; otherwise each show or hide would
            // add another handler and every frame would be processed again.
            if (_viewModel != null)
            {
                _viewModel.VideoFrameReceived -= this.OnVideoFrameReceived;
                _viewModel.CloseAcquisitionNotice -= this.OnCloseAcquisitionNotice;
            }

            _viewModel = this.DataContext as RealTimeVideoViewModel;
            if (_viewModel != null)
            {
                _viewModel.VideoFrameReceived += this.OnVideoFrameReceived;
                _viewModel.CloseAcquisitionNotice += this.OnCloseAcquisitionNotice;
            }
            // Values are re-read on every visibility change, so settings edited while the window
            // was hidden apply on the next show.
            this.LeftKeySetting = ((EnumParameterBase<string>)this._systemManager.GetParameter<EnumStringParameter>("LeftKeySetting")).Value;
            this.RightKeySetting = ((EnumParameterBase<string>)this._systemManager.GetParameter<EnumStringParameter>("RightKeySetting")).Value;
            this.SingleFrameAcquisitionSwitch = ((EnumParameterBase<string>)this._systemManager.GetParameter<EnumStringParameter>("SingleFrameAcquisitionSwitch")).Value;
            this.VideoCaptureSwitchShortcutKey = ((EnumParameterBase<string>)this._systemManager.GetParameter<EnumStringParameter>("VideoCaptureSwitchShortcutKey")).Value;
        }

        /// <summary>
        /// 若录制未结束，点击关闭录制界面，则保存已采集的影像数据
        /// </summary>
        private void OnCloseAcquisitionNotice(object sender, bool e)
        {
            // Stops only a recording that is still running; the frames already collected are kept.
            if (LocalModeRecordingManager.Instance.IsRecording)
            {
                LocalModeRecordingManager.Instance.StopRecord();
            }
        }

        private void OnVideoFrameReceived(object sender, VideoFrameData e)
        {
            // Recording gets the frame on the raising thread right away, while painting is only
            // queued to the dispatcher.
            this.AddFrameData(e);
            this.HandleBigImageData(e);
        }

        /// <summary>
        /// 添加图像视频数据
        /// </summary>
        public void AddFrameData(VideoFrameData e)
        {
            LocalModeRecordingManager.Instance.AddImage(e.Width, e.Height, e.Data);
        }

        /// <summary>
        /// 播放视频
        /// </summary>
        /// <param name="e"></param>
        private void HandleBigImageData(VideoFrameData e)
        {
            // BeginInvoke queues the paint without waiting, so the frame source is not blocked by
            // rendering.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                lock (this._playcanvas)
                {
                    try
                    {
                        // Frames with no data or a zero dimension are dropped and the previous
                        // image stays on screen.
                        if (e.Data == null || e.Width == 0 || e.Height == 0)
                        {
                            return;
                        }
                        // Bgr32 takes 4 bytes per pixel, so a 640x480 frame allows 1,228,800
                        // bytes. Longer data would overrun the back buffer and is rejected.
                        // Shorter data passes and overwrites only the start of the buffer.
                        var resize = e.Width * e.Height * 4;
                        if (resize < e.Data.Length)
                        {
                            Logger.WriteLineError($@"RealTimeVideoWindow Video data is error: data size {e.Data.Length} is larger than bitmapsouce size:{resize}");
                            return;
                        }

                        // The bitmap is rebuilt on the first frame and whenever the size changes.
                        // At 96 dpi, Source.Width and Source.Height equal the pixel counts.
                        if (PlayerCanvas.Source == null || Math.Abs(PlayerCanvas.Source.Width - e.Width) > 0 || Math.Abs(PlayerCanvas.Source.Height - e.Height) > 0)
                        {
                            PlayerCanvas.Source = null;
                            var writeableBitmap = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                            PlayerCanvas.Source = writeableBitmap;
                            // Kept so capture and recording can tell a frame has arrived and read
                            // its pixels.
                            this._writeableBitmap = writeableBitmap;
                        }

                        if (PlayerCanvas.Source is WriteableBitmap writeableBitmap1)
                        {
                            // The back buffer is written only while locked, and the whole frame is
                            // marked dirty so WPF redraws it.
                            writeableBitmap1.Lock();
                            try
                            {                                
                                Marshal.Copy(e.Data, 0, writeableBitmap1.BackBuffer, e.Data.Length);
                                writeableBitmap1.AddDirtyRect(new Int32Rect(0, 0, writeableBitmap1.PixelWidth, writeableBitmap1.PixelHeight));
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLineError($@"RealTimeVideoWindow Play Video View FrameReceived error: {ex}");
                            }

                            finally
                            {
                                // Unlocking in finally stops a failed copy from leaving the bitmap
                                // locked.
                                writeableBitmap1.Unlock();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($@"RealTimeVideoWindow PlayerView FrameReceived error: {ex}");
                    }
                }
            }));
        }

        /// <summary>
        /// 图像采集，进行截图
        /// </summary>
        private void OnCapturePicture(object sender, RoutedEventArgs e)
        {
            this.SaveCurrentImage();
        }

        /// <summary>
        /// 保存当前图片
        /// </summary>
        private void SaveCurrentImage()
        {
            // 截取当前图片
            var cp_ffd = this.CaptureImage();
            // Null means there is no frame yet or the capture threw. With no frame, the user sees
            // both CaptureImage's hint and SaveImageFail.
            if (cp_ffd != null)
            {
                LocalModeRecordingManager.Instance.SaveCurrentImage(cp_ffd.Width, cp_ffd.Height, cp_ffd.Data);
                return;
            }

            this._uiManager.ShowHintMessage(@"SaveImageFail");
        }

        /// <summary>
        /// 不进行保存，直接截取当前图像
        /// </summary>
        /// <returns></returns>
        private VideoFrameData CaptureImage()
        {
            VideoFrameData cp_ffd = null;
            // Invoke is synchronous, so cp_ffd is set before the method returns, and the bitmap is
            // only touched on the dispatcher.
            this._platformManager.MainDispatcher.Invoke(() =>
            {
                try
                {
                    if (this._writeableBitmap == null)
                    {
                        this._uiManager.ShowHintMessage(@"NoReceiveTerminalData");
                        return;
                    }

                    // The buffer is sized at 4 bytes per pixel from the bitmap's 96-dpi size,
                    // matching the Bgr32 layout created in HandleBigImageData.
                    var data = new byte[(int)(this._writeableBitmap.Width * this._writeableBitmap.Height * 4)];
                    this._writeableBitmap.Lock();
                    try
                    {
                        // If this copy throws, the error is logged and a zero-filled frame is
                        // still returned below.
                        Marshal.Copy(this._writeableBitmap.BackBuffer, data, 0, data.Length);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.WriteLineError($@"Capture Picture error: {ex}");
                    }
                    finally
                    {
                        this._writeableBitmap.Unlock();
                    }

                    cp_ffd = new VideoFrameData((int)this._writeableBitmap.Width, (int)this._writeableBitmap.Height, data);
                }
                catch (System.Exception ex)
                {
                    Logger.WriteLineError($@"Capture image error:{ex}");
                }
            });

            return cp_ffd;
        }

        /// <summary>
        /// 视频采集，进行录制
        /// </summary>
        private void OnCaptureVideo(object sender, RoutedEventArgs e)
        {
            this.RecordVideoMethod();
        }

        /// <summary>
        /// 录制方法
        /// </summary>
        private void RecordVideoMethod()
        {
            // Toggles recording. Stopping does not change the label here, because OnEndRecord does
            // that.
            if (LocalModeRecordingManager.Instance.IsRecording)
            {
                LocalModeRecordingManager.Instance.StopRecord();
            }
            else
            {
                // Recording cannot start before a frame has been painted; a Loading hint is shown
                // instead.
                if (_writeableBitmap == null)
                {
                    _uiManager.ShowHintMessage(@"Loading");
                    return;
                }

                RecordVideo.Content = TranslateHelper.Translate("EndVideoCollection");
                LocalModeRecordingManager.Instance.StartRecord();
            }
        }

        /// <summary>
        /// 通过键盘采集图像
        /// </summary>
        private void ModalWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Shortcut keys are ignored while the view model's IsShowImage is true.
            if (this._viewModel != null && !this._viewModel.IsShowImage)
            {
                if(e.Key.ToString() == LeftKeySetting)
                {
                    ImageAcquisition("SwitchLeft");
                }
                else if(e.Key.ToString() == RightKeySetting)
                {
                    ImageAcquisition("SwitchRight");
                };
            }
        }

        private void ImageAcquisition(string SwitchDirection)
        {
            // A direction set for both actions only saves a snapshot, because this branch is
            // checked first.
            if(SingleFrameAcquisitionSwitch == SwitchDirection)
            {
                SaveCurrentImage();
            }
            else if(VideoCaptureSwitchShortcutKey == SwitchDirection)
            {
                RecordVideoMethod();
            }

        }

        /// <summary>
        /// An already visible window is restored from minimized and given focus; a hidden one is
        /// maximized before the base show. Both paths end maximized and in the taskbar.
        /// </summary>
        protected override void DoShow()
        {
            if (this.Visibility == Visibility.Visible)
            {
                if (this.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Maximized;
                }

                this.Focus();

                Keyboard.Focus(this);
                this.Activate();
            }
            else
            {
                this.WindowState = WindowState.Maximized;
                base.DoShow();
            }

            this.ShowInTaskbar = true;
            this.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Close is sent to the UI thread, where OnClosing turns it into a hide.
        /// </summary>
        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.Close();
            });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            this.Hide();
            // Canceling keeps the window alive for reuse; base.OnClosing still runs with the
            // canceled args.
            e.Cancel = true;
            base.OnClosing(e);
        }
    }
}
