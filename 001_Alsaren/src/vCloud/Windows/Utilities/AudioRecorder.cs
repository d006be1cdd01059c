/*
 * Records one microphone clip at a time through the Windows MCI command-string API and hands the
 * saved wav file to the message manager. BeginRecordingAsync claims the recorder under
 * _closelocker and starts the MCI device aliased recsound. It then blocks a pool thread on
 * _closeEvent for up to a minute. EndRecording or Cancel sets that event, and Close then saves and
 * closes the device. Close either deletes the file or raises OnRecordAudioFinished with the clip
 * length.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;

namespace vCloud.Windows.Utilities
{
    internal class AudioRecorder
    {

        /// <summary>
        /// Reset to false at each start; Close does its save-and-report work only while this is
        /// false.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// When true at Close, the saved file is deleted instead of reported; Cancel sets it, while
        /// EndRecording and each new start clear it.
        /// </summary>
        private bool _cancel;

        /// <summary>
        /// Refuses overlapping recordings; set at start and cleared by Close or when no device is
        /// found.
        /// </summary>
        private bool _isRunning;
        public bool IsRunning
        {
            get { return _isRunning; }
        }

        private readonly IMessageManager _messageManager;
        /// <summary>
        /// Chat the current clip belongs to, passed back in RecordAudioEventArgs.
        /// </summary>
        private string _chatTableId;
        public string ChatTableId
        {
            get { return _chatTableId; }
        }

        /// <summary>
        /// Starting, ending, cancelling and closing all take this lock, so the flags and the event
        /// change together.
        /// </summary>
        private readonly object _closelocker = new object();
        /// <summary>
        /// Manual-reset, so a Set that happens before the recording thread reaches WaitOne still
        /// releases it.
        /// </summary>
        private readonly ManualResetEvent _closeEvent = new ManualResetEvent(false);
        /// <summary>
        /// Times from a successful record command to Close to give the clip length.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch _stopwatch = new System.Diagnostics.Stopwatch();

        public AudioRecorder()
        {
            _messageManager = AppManager.Instance.GetManager<IMessageManager>();
        }

        /// <summary>
        /// ANSI MCI entry point; returns 0 on success or an MCI error code.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "mciSendStringA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        private static extern int mciSendString(string lpstrCommand, string lpstrReturnString, int uReturnLength, int hwndCallback);

        /// <summary>
        /// The task finishes only when recording stops, with an error key when refused, or empty
        /// after Close or a logged exception.
        /// </summary>
        public async Task<string> BeginRecordingAsync(string chatTableId)
        {
            return await Task.Run(() =>
            {
                try
                {
                    lock (_closelocker)
                    {
                        // A second call while running returns at once without touching the device
                        // or the event.
                        if (_isRunning)
                        {
                            return "OnlyAllowOneAudioRecording";
                        }

                        _isRunning = true;
                        _chatTableId = chatTableId;
                        _closed = false;
                        _cancel = false;
                        // Clears the signal left by the previous recording so the wait below is
                        // not skipped.
                        _closeEvent.Reset();
                        _stopwatch.Reset();
                    }

                    // Opens a new waveaudio device under the alias recsound used by every later
                    // command; its result is only logged.
                    MyMciSendString("open new Type waveaudio Alias recsound", "", 0, 0);
                    var reValue1 = MyMciSendString("record recsound", "", 0, 0);

                    // The code treats MCI result 328 as no recording device and clears the running
                    // flag so a later call can try again.
                    if (reValue1 == 328)//none device
                    {
                        _isRunning = false;
                        return "NotFoundRecordingDevice";
                    }

                    _stopwatch.Start();
                    // Waits until EndRecording or Cancel sets the event, or 60000 ms pass, which
                    // caps a clip at one minute.
                    _closeEvent.WaitOne(60000);
                    // Reached after each way out of the wait (end, cancel or timeout), so the clip
                    // is saved before its outcome is chosen.
                    Close();
                }
                catch (Exception x)
                {
                    Logger.WriteLineError($"BeginRecordingAsync ex:{x}");
                }

                return string.Empty;
            });
        }

        public void EndRecording()
        {
            lock (_closelocker)
            {
                _cancel = false;
                _closeEvent.Set();
            }
        }

        /// <summary>
        /// Holds the lock so a concurrent EndRecording or Cancel cannot flip _cancel while the
        /// outcome is decided.
        /// </summary>
        private void Close()
        {
            lock (_closelocker)
            {
                if (!_closed)
                {
                    string outputPath = AudioPathHelper.GetAudioOutputPath(AudioType.wav);
                    MyMciSendString($"save recsound \"{outputPath}\"", "", 0, 0);
                    MyMciSendString("close recsound ", "", 0, 0);

                    _stopwatch.Stop();

                    if (_cancel)
                    {
                        Alsaren.vCloud.Common.Client.Shared.Common.Utilities.FileHelper.DeleteFile(outputPath);
                    }
                    else
                    {
                        // Truncates to whole seconds and clamps any wait slack: 12.7 s gives 12,
                        // and 61.3 s gives 61 and then 60.
                        int duration = (int)_stopwatch.Elapsed.TotalSeconds; // 最长录制一分钟
                        if (duration > 60)
                        {
                            duration = 60;
                        }
                        _messageManager.OnRecordAudioFinished(
                            new RecordAudioEventArgs(_chatTableId, duration, outputPath));
                    }

                    // Frees the recorder for the next BeginRecordingAsync call.
                    _isRunning = false;
                }
            }
        }
        /// <summary>
        /// Same as EndRecording but marks the clip for deletion.
        /// </summary>
        public void Cancel()
        {
            lock (_closelocker)
            {
                _cancel = true;
                _closeEvent.Set();
            }
        }

        /// <summary>
        /// Logs every nonzero MCI result with the command and its arguments, and returns the code
        /// unchanged.
        /// </summary>
        private int MyMciSendString(string lpstrCommand, string lpstrReturnString, int uReturnLength, int hwndCallback)
        {
            int errorCode = mciSendString(lpstrCommand, lpstrReturnString, uReturnLength, hwndCallback);
            if (errorCode != 0)
            {
                Logger.WriteLineError($"{lpstrCommand}-{lpstrReturnString}-{uReturnLength}-{hwndCallback}-return:{errorCode}");
            }

            return errorCode;
        }
    }
}
