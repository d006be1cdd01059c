/*
 * Lets the user save a still image, or start and stop a video recording, of the picture held in a
 * WriteableBitmap, and hands all storing to the RemoteDiagnosisStoreManager singleton. Init must
 * run first: it supplies the bitmap and subscribes to the manager's IsRecordingChanged event,
 * which UnInit removes after stopping any recording. Recording-state notices are marshalled to the
 * main dispatcher, and ChangeState then swaps the record button's icon and tooltip. Frames from
 * outside reach the manager through AddFrameData.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Alsaren.IUS.Common.Utilities;
using Alsaren.Infrastructure;
using Alsaren.vCloud.Common.Client;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.RemoteDiagnosis;
using Alsaren.vCloud.Push.Configuration;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    public partial class CaptureControl : UserControl
    {
        /// <summary>
        /// Waiting covers the gap between asking the manager to stop and its IsRecordingChanged
        /// notice; while it holds, a new recording cannot be started.
        /// </summary>
        private enum RecordState
        {
            Stoped,
            Recording,
            Waiting
        }

        private IPlatformManager _platformManager;
        private IUIManager _uiManager;

        private WriteableBitmap _writeableBitmap;
        /// <summary>
        /// Mirrors what the record button shows; after construction it changes only through
        /// ChangeState.
        /// </summary>
        private RecordState _currentState;

        public CaptureControl()
        {
            this.InitializeComponent();
            this._platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            this._uiManager = AppManager.Instance.GetManager<IUIManager>();
            this._currentState = RecordState.Stoped;
        }

        /// <summary>
        /// Call once per UnInit, since a second Init without UnInit would subscribe the handler
        /// twice.
        /// </summary>
        public void Init(WriteableBitmap bitmap)
        {
            this._writeableBitmap = bitmap;
            RemoteDiagnosisStoreManager.Instance.IsRecordingChanged += OnIsRecordingChanged;
        }

        public void UnInit()
        {
            RemoteDiagnosisStoreManager.Instance.StopRecord(true);
            RemoteDiagnosisStoreManager.Instance.IsRecordingChanged -= OnIsRecordingChanged;
        }

        private void OnIsRecordingChanged(object sender, bool e)
        {
            // The event carries only true or false: true shows Recording, and false returns the
            // button to Stoped, which also clears a Waiting state.
            this._platformManager.MainDispatcher.Invoke(() =>
            {
                var state = e ? RecordState.Recording : RecordState.Stoped;
                this.ChangeState(state);
            });
        }

        private void OnCapturePicture(object sender, RoutedEventArgs e)
        {
            var imageData = this.CaptureImage();
            // CaptureImage returns null when a step of its capture throws, including when Init has
            // not yet supplied a bitmap.
            if (imageData != null)
            {
                RemoteDiagnosisStoreManager.Instance.SaveCurrentImage(imageData.Width, imageData.Height, imageData.Data);
            }
            else
            {
                this._uiManager.ShowHintMessage("SaveImageFail");
            }
        }

        private void OnCaptureVideo(object sender, RoutedEventArgs e)
        {
            // A running recording is stopped, and Waiting shows until the manager reports false.
            if (RemoteDiagnosisStoreManager.Instance.IsRecording)
            {
                this.ChangeState(RecordState.Waiting);
                RemoteDiagnosisStoreManager.Instance.StopRecord(true);
            }
            else
            {
                // Not recording but not Stoped means a state change is still pending, such as an
                // unconfirmed stop, so starting again is refused.
                if (this._currentState != RecordState.Stoped)
                {
                    this._uiManager.ShowHintMessage("VideoRecording");
                    return;
                }
                if (this._writeableBitmap == null)
                {
                    this._uiManager.ShowHintMessage("Loading");
                    return;
                }
                // The recording size is the bitmap's Width and Height truncated to int; for
                // example 640.0 by 480.0 gives 640 by 480.
                var width = (int)this._writeableBitmap.Width;
                var height = (int)this._writeableBitmap.Height;
                RemoteDiagnosisStoreManager.Instance.StartRecord(width, height);
            }
        }

        public void AddFrameData(VideoFrameData e)
        {
            RemoteDiagnosisStoreManager.Instance.AddImage(e.Width, e.Height, e.Data);
        }

        private VideoFrameData CaptureImage()
        {
            VideoFrameData frameRateData = null;

            // Invoke blocks until the delegate finishes, so frameRateData is set before it is
            // returned.
            this._platformManager.MainDispatcher.Invoke(() =>
            {
                try
                {
                    // Four bytes per pixel are assumed; a 640 by 480 bitmap gives 640 × 480 × 4 =
                    // 1,228,800 bytes.
                    var imageBuff = new byte[(int)(this._writeableBitmap.Width * this._writeableBitmap.Height * 4)];
                    this._writeableBitmap.Lock();
                    try
                    {
                        // A failed copy is only logged; the frame below is still built from the
                        // buffer as it stands.
                        Marshal.Copy(this._writeableBitmap.BackBuffer, imageBuff, 0, imageBuff.Length);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError(string.Format("Capture Picture error: {0}", ex));
                    }
                    finally
                    {
                        // Unlocking in finally keeps Lock and Unlock paired even when the copy
                        // throws.
                        this._writeableBitmap.Unlock();
                    }
                    frameRateData = new VideoFrameData((int)this._writeableBitmap.Width,
                        (int)this._writeableBitmap.Height, imageBuff);
                }
                catch (Exception ex1)
                {
                    Logger.WriteLineError(string.Format("Capture image error:{0}", ex1));
                }
            });

            return frameRateData;
        }

        private void ChangeState(RecordState state)
        {
            this._currentState = state;
            // Each case below replaces this default, so it only applies to a value outside the
            // enum.
            var imageUri = new Uri("pack://application:,,,/Resources/Images/CaptureVideo.png", UriKind.Absolute);
            var text = string.Empty;
            switch (state)
            {
                case RecordState.Recording:
                    imageUri = new Uri("pack://application:,,,/Resources/Images/CaptureStop.png", UriKind.Absolute);
                    text = TranslateHelper.Translate("Stop");
                    break;
                case RecordState.Stoped:
                    imageUri = new Uri("pack://application:,,,/Resources/Images/CaptureVideo.png", UriKind.Absolute);
                    text = TranslateHelper.Translate("Record");
                    break;
                // Waiting shows its own icon but keeps the Record tooltip.
                case RecordState.Waiting:
                    imageUri = new Uri("pack://application:,,,/Resources/Images/CaptureWait.png", UriKind.Absolute);
                    text = TranslateHelper.Translate("Record");
                    break;
            }
            this.CaptureVideoButton.ImageSource = new BitmapImage(imageUri);
            this.CaptureVideoButton.ToolTip = text;
        }
    }
}
