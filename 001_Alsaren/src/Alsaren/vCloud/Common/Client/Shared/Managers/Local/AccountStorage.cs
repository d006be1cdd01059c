/*
 * Keeps the signed-in account's data on disk in two places: avatar images as PNG files in an
 * Avatars folder inside the account folder, and every other model as one JSON login profile file
 * in the vCloud folder. Store, Get and Delete each branch on whether the model is ImageData, and
 * anything else is treated as the profile. Every non-image Store therefore overwrites the same
 * single profile file. The profile path is fixed in the constructor, but the avatars folder is
 * only set in OnInitialize, so image calls need initialization to have run first.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    internal class AccountStorage : StorageBase
    {
        /// <summary>
        /// Built from PlatformManager.VCloudFolder rather than the per-account folder, so this path
        /// does not depend on which account is loaded.
        /// </summary>
        private readonly string _loginProfilePath;
        private string _avatarsFolder;
        private const string ImageExtension = ".png";

        public AccountStorage()
        {
            _loginProfilePath = Path.Combine(PlatformManager.VCloudFolder, "LoginProfile.prof");
        }

        protected override void OnInitialize()
        {
            _avatarsFolder = Path.Combine(PlatformManager.AccountIdFolder, "Avatars");
            CreateFolderIfNotExist(_avatarsFolder);
        }

        public override void Store<T>(T model)
        {
            byte[] data;
            string path;

            if (model is ImageData imageData)
            {
                path = Path.Combine(_avatarsFolder, imageData.Id + ImageExtension);
                data = imageData.ImageDatas;
                // Path is written onto the caller's model before the null check below, so it is
                // filled in even when no bytes are written.
                imageData.Path = path;
            }
            else
            {
                var json = JsonHelper.SerializerToJsonString(model, true);
                UTF8Encoding encodedJsonString = new UTF8Encoding();
                data = encodedJsonString.GetBytes(json);
                path = _loginProfilePath;
            }

            if (data == null)
            {
                return;
            }

            // FileMode.Create truncates an existing file, so each Store fully replaces the
            // previous contents.
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                stream.Write(data, 0, data.Length);
            }
        }

        public override T Get<T>(string key)
        {
            if (typeof(T) == typeof(ImageData))
            {
                var path = Path.Combine(_avatarsFolder, key + ImageExtension);
                if (File.Exists(path))
                {
                    var data = File.ReadAllBytes(path);
                    return new ImageData()
                    {
                        Id = key,
                        ImageDatas = data,
                        Path = path
                    } as T;
                }

                return default;
            }

            T result;

            // The key is not used on this branch; any non-image T is read from the one profile
            // file.
            if (File.Exists(_loginProfilePath))
            {
                using (StreamReader reader = new StreamReader(_loginProfilePath))
                {
                    result = JsonHelper.DeserializerJsonResult<T>(reader.ReadToEnd());
                }
            }
            else
            {
                // A missing file yields a fresh AccountProfileConfig, and the as cast turns this
                // into null when T is some other type.
                return new AccountProfileConfig() as T;
            }

            return result;
        }

        public override IEnumerable<T> GetAll<T>()
        {
            // For non-image types the key is ignored, so this returns a one-element list holding
            // the profile or the fallback from Get.
            var accountProfiles = Get<T>("LoginProfile.prof");
            return new List<T> { accountProfiles };
        }

        public override void Delete<T>(T model)
        {
            if (model is ImageData imageData)
            {
                var path = Path.Combine(_avatarsFolder, imageData.Id + ImageExtension);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                return;
            }

            if (model is AccountProfileConfig && File.Exists(_loginProfilePath))
            {
                File.Delete(_loginProfilePath);
            }
        }
    }
}
