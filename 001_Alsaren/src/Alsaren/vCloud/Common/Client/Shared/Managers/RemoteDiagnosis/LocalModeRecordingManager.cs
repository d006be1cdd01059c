using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.RemoteDiagnosis
{
    /// <summary>
    /// Keeps what the live picture window collects in local mode, under the account folder's
    /// LocalModeRecords: a picture is a JPEG of the Bgr32 frame; a recording holds each frame
    /// added between start and stop as width, height, length and pixels (the way the player
    /// program hands frames on).
    /// </summary>
    public class LocalModeRecordingManager
    {
        private static readonly Lazy<LocalModeRecordingManager> _instance = new Lazy<LocalModeRecordingManager>(() => new LocalModeRecordingManager());
        private readonly object _recordLock = new object();
        private BinaryWriter _recordWriter;

        public static LocalModeRecordingManager Instance => _instance.Value;

        /// <summary>
        /// Raised when a recording ends, with whether its file was kept.
        /// </summary>
        public event EventHandler<bool> OnEndRecord;

        public bool IsRecording { get; private set; }

        /// <summary>
        /// The file of the recording running or last ended.
        /// </summary>
        public string RecordFile { get; private set; }

        public virtual string RecordFolder => Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder, "LocalModeRecords");

        public void StartRecord()
        {
            lock (_recordLock)
            {
                if (IsRecording)
                {
                    return;
                }
                Directory.CreateDirectory(RecordFolder);
                RecordFile = Path.Combine(RecordFolder, $"{DateTime.Now:yyyyMMddHHmmssfff}.frames");
                _recordWriter = new BinaryWriter(File.Create(RecordFile));
                IsRecording = true;
            }
        }

        public void AddImage(int width, int height, byte[] data)
        {
            lock (_recordLock)
            {
                if (!IsRecording || data == null)
                {
                    return;
                }
                _recordWriter.Write(width);
                _recordWriter.Write(height);
                _recordWriter.Write(data.Length);
                _recordWriter.Write(data);
            }
        }

        public void StopRecord()
        {
            lock (_recordLock)
            {
                if (!IsRecording)
                {
                    return;
                }
                _recordWriter.Dispose();
                _recordWriter = null;
                IsRecording = false;
            }
            OnEndRecord?.Invoke(this, true);
        }

        /// <summary>
        /// Stores the frame (4 bytes a pixel, Bgr32) as a JPEG; answers the file, or null when it
        /// could not be written.
        /// </summary>
        public string SaveCurrentImage(int width, int height, byte[] data)
        {
            try
            {
                Directory.CreateDirectory(RecordFolder);
                var file = Path.Combine(RecordFolder, $"{DateTime.Now:yyyyMMddHHmmssfff}.jpg");
                using (var bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb))
                {
                    var bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
                    try
                    {
                        Marshal.Copy(data, 0, bits.Scan0, Math.Min(data.Length, bits.Stride * height));
                    }
                    finally
                    {
                        bitmap.UnlockBits(bits);
                    }
                    bitmap.Save(file, ImageFormat.Jpeg);
                }
                return file;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"LocalModeRecordingManager save image error: {ex}");
                return null;
            }
        }
    }
}
