/*
 * Saves terminal images as files named after each terminal Id with a ".png" suffix in the
 * account's TerminalImage folder, and reads, lists and deletes them by that Id. OnInitialize must
 * run first to set and create the folder.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    using System.Collections.Generic;
    using System.IO;
    using Managers.Interfaces.Data;
    using Common.Utilities;

    class TerminalImageStorage : StorageBase
    {
        private string _termianlImageFolder;
        private const string ImageExtension = ".png";

        protected override void OnInitialize()
        {
            _termianlImageFolder = Path.Combine(PlatformManager.AccountIdFolder, "TerminalImage");
            CreateFolderIfNotExist(_termianlImageFolder);
        }

        public override void Store<TModel>(TModel model)
        {
            var tmerinalImage = model as TerminalImageData;
            if (tmerinalImage != null)
            {
                // The name is always Id plus ".png", whatever format the bytes are in, so storing
                // the same Id again targets the same file.
                var path = Path.Combine(_termianlImageFolder, tmerinalImage.Id + ImageExtension);
                var bytes = tmerinalImage.ImageDatas;
                FileHelper.SaveFile(path, bytes);
            }
        }

        public override TModel Get<TModel>(string key)
        {
            if (typeof(TModel) == typeof(TerminalImageData))
            {
                string path = Path.Combine(_termianlImageFolder, key + ImageExtension);
                if (File.Exists(path))
                {
                   var dataBytes = File.ReadAllBytes(path);
                    // FilePath is filled here, but GetAll leaves it unset.
                    return new TerminalImageData { Id = key, ImageDatas = dataBytes,FilePath = path } as TModel;
                }
            }
            return null;
        }

        public override void Delete<TModel>(string id)
        {
            if (typeof(TModel) == typeof(TerminalImageData))
            {
                string path = Path.Combine(_termianlImageFolder, id + ImageExtension);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Every file in the folder is read whatever its extension, with the Id taken from the file
        /// name without its extension. The as cast yields null when TModel is not
        /// TerminalImageData.
        /// </summary>
        public override IEnumerable<TModel> GetAll<TModel>()
        {
            var fileInfos = GetFilesByPath(_termianlImageFolder);
            var terminalImages = new List<TerminalImageData>();
            foreach (var info in fileInfos)
            {
                var bytes = File.ReadAllBytes(info.FullName);
                var terminalImage = new TerminalImageData { Id = Path.GetFileNameWithoutExtension(info.FullName), ImageDatas = bytes };
                terminalImages.Add(terminalImage);
            }
            return terminalImages as IEnumerable<TModel>;
        }
    }
}
