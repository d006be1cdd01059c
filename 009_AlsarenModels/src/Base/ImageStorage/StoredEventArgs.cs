/*
 * Defines event data for storage results. StoredEventArgs reports the saved file path, the source
 * area, the image type id, the configuration, and an exception when the store failed. ExtraCommand
 * starts null and is the only property with a public setter, so it can be attached after
 * construction. FileCreatedEventArgs reports one created file with a task proxy and its index
 * among the total images.
 */
using System;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ImageStorage
{
    public class StoredEventArgs : EventArgs
    {
        public ReferenceAreaEnum Area { get; private set; }
        public string FilePath { get; private set; }
        public string ImageTypeId { get; private set; }
        public IStoreConfiguration Configuration { get; private set; }
        public ExtraCommand ExtraCommand { get; set; }
        /// <summary>
        /// Null unless the constructor was given one, so handlers can test it to tell success from
        /// failure.
        /// </summary>
        public Exception Exception { get; private set; }

        public StoredEventArgs(string filePath, ReferenceAreaEnum area, string imageTypeId, IStoreConfiguration configuration, Exception exception = null)
        {
            Exception = exception;
            ImageTypeId = imageTypeId;
            Area = area;
            FilePath = filePath;
            // Not set by the constructor; callers assign it afterwards when extra commands apply.
            ExtraCommand = null;
            this.Configuration = configuration;
        }
    }

    public class FileCreatedEventArgs : EventArgs
    {
        public string FilePath { get; private set; }
        public global::UtilityService.TaskProxy Proxy { get; private set; }
        public int ImageIndex { get; private set; }
        public int TotalImages { get; private set; }

        public FileCreatedEventArgs(string filePath, global::UtilityService.TaskProxy proxy,
            int imageIndex, int totalImages)
        {
            FilePath = filePath;
            Proxy = proxy;
            ImageIndex = imageIndex;
            TotalImages = totalImages;
        }
    }
}
