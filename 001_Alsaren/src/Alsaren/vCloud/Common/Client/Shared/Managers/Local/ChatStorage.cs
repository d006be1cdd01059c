/*
 * Writes chat attachments and per-table folders under a ChatTable folder inside the current
 * account's folder. Store routes each model by its runtime type. Downloaded audio and images go
 * into a subfolder named after their chat table. Picked images and recorded audio are copied into
 * the ChatTable folder itself, and their new paths are written back onto the model. A
 * LocalChatTable only gets its subfolder created, and Delete empties that subfolder; the static
 * GetDownloadedDataPath rebuilds the same path SaveDownloadData writes, so a download can be
 * located without an instance.
 */
using System;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    internal class ChatStorage : StorageBase
    {
        private const string ChatTableFolder = "ChatTable";
        private string _storageFolder;

        protected override void OnInitialize()
        {
            _storageFolder = Path.Combine(PlatformManager.AccountIdFolder, ChatTableFolder);
            CreateFolderIfNotExist(_storageFolder);
        }

        public override void Store<T>(T model)
        {
            // The folder is checked on every call, so the attachment branches still work if it was
            // removed after OnInitialize; the LocalChatTable branch still relies on _storageFolder
            // set there.
            var chatTableFolder = Path.Combine(PlatformManager.AccountIdFolder, ChatTableFolder);
            if (!Directory.Exists(chatTableFolder))
            {
                Directory.CreateDirectory(chatTableFolder);
            }

            if (model is AudioDownloadData audioDownloadData)
            {
                SaveDownloadData(audioDownloadData, DownloadDataType.Wav);
                return;
            }

            // Unlike the audio branch this one does not return, so the later checks still run;
            // they only act if the model is also one of those types.
            if (model is ImageDownloadData imageDownloadData)
            {
                SaveDownloadData(imageDownloadData, DownloadDataType.Image);
            }

            if (model is UserPickedImage userPickedImage)
            {
                SaveUserPickedImage(userPickedImage);
            }

            if (model is UserRecordAudio userRecordAudio)
            {
                SaveUserRecordAudio(userRecordAudio);
            }

            if (model is LocalChatTable localChatTable)
            {
                var folder = Path.Combine(_storageFolder, localChatTable.Id);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
            }
        }

        private void SaveUserRecordAudio(UserRecordAudio userRecordAudio)
        {
            // Gives "wav", so a recording with Id "r1" is stored as ChatTable/r1.wav under the
            // account folder.
            var extension = DownloadDataType.Wav.ToString().ToLower();
            var relativePath = Path.Combine(ChatTableFolder, $"{userRecordAudio.Id}.{extension}");
            var path = Path.Combine(PlatformManager.AccountIdFolder, relativePath);
            if (File.Exists(userRecordAudio.OriginalAudioPath))
            {
                // The copy is skipped when the model's absolute path already names an existing
                // file; otherwise it overwrites any file at the target. When the original file is
                // gone, nothing is copied and the model's paths are left unchanged.
                if (!File.Exists(userRecordAudio.AbsoluteAudioPath))
                {
                    File.Copy(userRecordAudio.OriginalAudioPath, path, true);
                }

                userRecordAudio.AbsoluteAudioPath = path;
                userRecordAudio.RelativeAudioPath = relativePath;
            }
        }

        private void SaveUserPickedImage(UserPickedImage userPickedImage)
        {
            // The enum name is used without lowercasing here, giving files such as "p1.Image" and
            // "p1.preview" directly in the ChatTable folder, not in a per-table subfolder.
            var relativeImagePath = Path.Combine(ChatTableFolder,
                $"{userPickedImage.Id}.{DownloadDataType.Image}");

            var relativePreviewImagePath = Path.Combine(ChatTableFolder, $"{userPickedImage.Id}.preview");

            var absoluteImagePath = Path.Combine(PlatformManager.AccountIdFolder, relativeImagePath);
            var absolutePreviewImagePath = Path.Combine(PlatformManager.AccountIdFolder, relativePreviewImagePath);

            var bytes = PlatformManager.ImageHelper.LoadGalleryImage(userPickedImage.OriginalImagePath);

            if (bytes.Any())
            {
                // Existing files are kept, so storing the same Id again reuses the first image and
                // its 256 by 256 thumbnail.
                if (!File.Exists(absoluteImagePath))
                {
                    File.WriteAllBytes(absoluteImagePath, bytes);
                }

                if (!File.Exists(absolutePreviewImagePath))
                {
                    AppManager.Instance.GetManager<IPlatformManager>().ImageHelper.CreateImageThumbnail(absoluteImagePath,
                        absolutePreviewImagePath, 256, 256, true);
                }

                // The paths are only set when the gallery load returned bytes; an empty result
                // leaves the model as it was.
                userPickedImage.AbsoluteNewImagePath = absoluteImagePath;
                userPickedImage.AbsolutePreviewImagePath = absolutePreviewImagePath;
                userPickedImage.RelativeNewImagePath = relativeImagePath;
                userPickedImage.RelativePreviewImagePath = relativePreviewImagePath;
            }
        }

        private void SaveDownloadData(DownloadDataBase downloadData,
            DownloadDataType dataType)
        {
            var downloadDataPath = Path.Combine(PlatformManager.AccountIdFolder, ChatTableFolder,
                downloadData.ChatTableId);
            if (!Directory.Exists(downloadDataPath))
            {
                Directory.CreateDirectory(downloadDataPath);
            }

            // For example, chat table "c1", Id "d7" and DownloadDataType.Image give
            // ChatTable/c1/d7.image.
            var extension = dataType.ToString().ToLower();
            FileHelper.SaveFile(Path.Combine(downloadDataPath, $"{downloadData.Id}.{extension}"), downloadData.Data);
        }

        public override void Delete<T>(T model)
        {
            if (model is LocalChatTable localChatTable)
            {
                var folder = Path.Combine(_storageFolder, localChatTable.Id);
                if (Directory.Exists(folder))
                {
                    // Only files directly in the table folder are removed; the folder itself and
                    // any subfolders stay.
                    ClearFileUnderPath(folder);
                }
            }
        }

        private void ClearFileUnderPath(string dataPath)
        {
            var dir = new DirectoryInfo(dataPath);
            foreach (var fileInfo in dir.GetFiles("*").ToList())
            {
                try
                {
                    // Attributes such as read-only are reset first so the delete is not refused. A
                    // failure is logged and the loop goes on to the next file.
                    if (fileInfo.Attributes != FileAttributes.Normal)
                    {
                        fileInfo.Attributes = FileAttributes.Normal;
                    }

                    fileInfo.Delete();
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"Delete file failed:{e}");
                }
            }
        }

        public static string GetDownloadedDataPath(string chatTableId,
            string tokenId, DownloadDataType downloadDataType)
        {
            // The method is static, so the platform manager is fetched from AppManager instead of
            // through the instance member.
            var platform = AppManager.Instance.GetManager<IPlatformManager>();

            var extension = downloadDataType.ToString().ToLower();
            return Path.Combine(platform.AccountIdFolder, ChatTableFolder, chatTableId,
                $"{tokenId}.{extension}");
        }
    }
}
