using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// Page playing a standardized-training video (its id) with its courseware PDF beside it; the
    /// user watching it to its end is recorded through the teaching manager.
    /// </summary>
    public class VideoPlayerPageGuiPeiViewModel : BasePageViewModel, IVideoPlayerPageViewModel
    {
        /// <summary>
        /// Raised with the local path of the courseware PDF once it is downloaded (off the UI thread).
        /// </summary>
        public event Action<string> OnPDFFileReady;

        public string _id { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// Storage token ("server/file id") of the courseware PDF.
        /// </summary>
        public string FileToken { get; set; }

        public bool ForbiddenScreenShot { get; set; }

        public bool ForbiddenFastPlay { get; set; }

        public bool ifFinishedWatching { get; set; }

        /// <summary>
        /// Downloads the courseware PDF the token names into the temp folder and raises
        /// OnPDFFileReady with its path; no token, no courseware.
        /// </summary>
        public Task Init(string fileToken)
        {
            if (string.IsNullOrEmpty(fileToken))
            {
                return Task.CompletedTask;
            }
            return Task.Run(() =>
            {
                try
                {
                    var urlAndId = fileToken.Split('/');
                    var data = StorageFileHelper.DownloadFile(urlAndId[1], new TcpCreator(urlAndId[0]));
                    if (data.Any())
                    {
                        var path = Path.Combine(Path.GetTempPath(), urlAndId[1] + ".pdf");
                        File.WriteAllBytes(path, data);
                        OnPDFFileReady?.Invoke(path);
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"Download courseware {fileToken} failed:{e}");
                }
            });
        }
    }
}
