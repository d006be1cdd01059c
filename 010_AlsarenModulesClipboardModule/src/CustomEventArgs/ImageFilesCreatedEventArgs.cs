/*
 * Describes one image file written by a store operation. It records where the file was sent, its
 * full path, the clip image it came from, its image type, and whether it is kept locally or
 * uploaded after the exam ends. Every value is set once by the constructor and read-only
 * afterwards.
 */
using System;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Modules.ClipboardModule.Models;



namespace Alsaren.Modules.ClipboardModule.CustomEventArgs
{
    public class ImageFilesCreatedEventArgs : EventArgs
    {
        public StoreDestinationEnum StoreDestination { get; private set; }

        /// <summary>
        /// 保存的文件的全路径
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// 保存的clipImage的源信息（由该源信息创建的FilePath）
        /// </summary>
        public ClipImageSource ClipImage { get; private set; }

        /// <summary>
        /// 是否保存到本地机
        /// </summary>
        public bool KeepInLocalMachine { get; private set; }

        /// <summary>
        /// 作为Flash存储是否需要在检查退出后再上传，
        /// 当为True时，需要同时复制Photo文件
        /// 当为False时，只需要复制Flash文件
        /// </summary>
        public bool UploadAfterEndExam { get; private set; }

        /// <summary>
        /// Image type identifier kept exactly as the caller passed it.
        /// </summary>
        public string ImageType { get; private set; }

        /// <summary>
        /// No argument is checked, so a null path, clip image or type is stored as given.
        /// </summary>
        public ImageFilesCreatedEventArgs(StoreDestinationEnum destination, bool keepInLocalMachine, bool uploadAfterEndExam, string filePath, ClipImageSource clipImage, string imageType)
        {
            this.StoreDestination = destination;
            this.KeepInLocalMachine = keepInLocalMachine;
            this.UploadAfterEndExam = uploadAfterEndExam;
            this.ClipImage = clipImage;
            this.FilePath = filePath;
            this.ImageType = imageType;
        }
    }
}
