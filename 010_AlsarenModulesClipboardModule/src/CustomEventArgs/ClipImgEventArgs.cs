using System;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.ClipboardModule.CustomEventArgs
{
    /// <summary>
    /// Captured と Invalid の共通
    /// </summary>
    public class ClipImgEventArgs : EventArgs
    {
        /// <summary>
        /// 対象となったイメージング。
        /// </summary>
        public ClipImageSource ClipImage { get; private set; }

        /// <summary>
        /// 操作前の状態。
        /// </summary>
        public StoreStatus StoreStatus { get; private set; }

        /// <summary>
        /// 操作失敗時のメッセージ。
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// 上の情報。EFilm を意識しないでと思ったが。。arg.StoreStatus == StoreStatus.Complete && arg.KeepInLocalMachine")]
        /// </summary>
        public bool SaveOnLocalMachine { get; private set; }

        public ImageConverterFileInfo ImageInfo { get;private set; }

        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="clipImage">対象となったイメージング。</param>
        /// <param name="status">操作前の状態。</param>
        /// <param name="error">操作失敗時のメッセージ。</param>
        /// <param name="saveOnLocal">上の情報。EFilm を意識しないでと思ったが。。arg.StoreStatus == StoreStatus.Complete && arg.KeepInLocalMachine")]</param>
        public ClipImgEventArgs(ClipImageSource clipImage, StoreStatus status, string error, bool saveOnLocal, ImageConverterFileInfo imageInfo = null)
        {
            // ClipImage is never null; the other values may be null or empty.
            if (clipImage == null)
                throw new ArgumentNullException("clipImage");

            this.ClipImage = clipImage;
            this.StoreStatus = status;
            this.ErrorMessage = error;
            this.SaveOnLocalMachine = saveOnLocal;
            this.ImageInfo = imageInfo;
        }
    }
}
