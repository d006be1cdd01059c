using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    public class LoadImageHelper
    {
        /// <summary>
        /// Different platform has a seperated image storage folder, add prefix for the particular image name to make
        /// sure that the particular image will be readed.
        /// </summary>
        private const string DefaultUserAvatar = "DefaultUserAvatar";

        private const string DefaultGroupAvatar = "DefaultGroupAvatar";
        private const string DefaultTerminalIcon = "DefaultTerminalIcon";
        private const string DefaultCoursePoster = "DefaultCoursePoster";

        /// <summary>
        /// Not synchronized, so it is shared unsafely across threads.
        /// </summary>
        private static readonly Dictionary<string, byte[]> CachedImages =
            new Dictionary<string, byte[]>();

        public static byte[] LoadDefaultUserAvatar()
        {
            return LoadCachedImage(DefaultUserAvatar);
        }

        public static byte[] LoadDefaultGroupAvatar()
        {
            return LoadCachedImage(DefaultGroupAvatar);
        }

        public static byte[] LoadDefaultTerminalAvatar()
        {
            return LoadCachedImage(DefaultTerminalIcon);
        }

        public static byte[] LoadDefaultCoursePoster()
        {
            return LoadCachedImage(DefaultCoursePoster);
        }


        /// <summary>
        /// Read image data from an image file.
        /// No matter what type of image resource is, all sources are saved in the Resource file.
        /// To make sure that the type of stream is not FileStream.
        /// </summary>
        public static Stream LoadImageStream(string imageName)
        {
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // Builds the resource name from the assembly name plus the platform's image folder. A
            // missing resource throws ArgumentException instead of returning null.
            var assembly = typeof(LoadImageHelper);
            var applicationName = assembly.Assembly.GetName().Name;
            var manifestResourceFile =
                $"{applicationName}.{platformManager.ImageResourceFolder}.{imageName}.png";
            var stream = assembly.Assembly.GetManifestResourceStream(manifestResourceFile);
            if (stream != null)
            {
                return stream;
            }

            throw new ArgumentException($"Can't load image with name {imageName}");
        }

        /// <summary>
        /// Load image bytes with a specified file name.
        /// </summary>
        /// <returns>The image with name.</returns>
        /// <param name="imageName">Image name.</param>
        public static byte[] LoadImageBytes(string imageName, bool cacheImage = false)
        {
            // Cached bytes are returned even when cacheImage is false.
            if (CachedImages.ContainsKey(imageName))
            {
                return CachedImages[imageName];
            }

            var bytes = StreamToBytes(LoadImageStream(imageName));
            if (cacheImage)
            {
                CachedImages[imageName] = bytes;
            }
            return bytes;
        }

        private static byte[] StreamToBytes(Stream stream)
        {
            // A single Read may return fewer bytes than Length. The stream is rewound but never
            // disposed.
            var data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);
            //Make sure it is the next time reload image goes from the beginning of file.
            stream.Seek(0, SeekOrigin.Begin);
            return data;
        }

        /// <summary>
        /// Caches the image on first use, so later calls return the same array instance.
        /// </summary>
        private static byte[] LoadCachedImage(string imageName)
        {
            if (!CachedImages.ContainsKey(imageName))
            {
                CachedImages.Add(imageName, LoadImageBytes(imageName));
            }
            return CachedImages[imageName];
        }
    }
}
