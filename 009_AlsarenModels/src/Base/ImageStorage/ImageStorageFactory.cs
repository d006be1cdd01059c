/*
 * Keeps a static, process-wide map from image types to the storage that serves them. Registration
 * and lookup first try the image-type object itself as the key, then fall back to any key with the
 * same Id. A separate instance with an equal Id therefore finds an earlier entry, or replaces it
 * when registering.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Models.Base.ImageStorage
{
    public class ImageStorageFactory
    {
        private static readonly Dictionary<IImageType, IImageStorage> ImageStorages = new Dictionary<IImageType, IImageStorage>();

        public static IImageStorage[] Storages
        {
            // Distinct because one storage may be registered under several image types; each
            // storage appears once.
            get { return ImageStorages.Values.Distinct().ToArray(); }
        }

        public static void RegisterImageStorage(IImageType imageType, IImageStorage imageStorage)
        {
            if (ImageStorages.ContainsKey(imageType))
            {
                ImageStorages[imageType] = imageStorage;
            }
            else
            {
                // A key that is another object with the same Id is removed first, so a new
                // registration for an Id replaces the old one instead of sitting beside it.
                var type = ImageStorages.Keys.FirstOrDefault(x => x.Id == imageType.Id);
                if (type != null)
                {
                    ImageStorages.Remove(type);
                }
                ImageStorages.Add(imageType, imageStorage);
            }
        }

        public static IImageStorage GetImageStorage(IImageType imageType)
        {
            if (ImageStorages.ContainsKey(imageType))
                return ImageStorages[imageType];
            // Fallback for a caller holding a different instance of a registered type; null is
            // returned only when no key shares the Id.
            var type = ImageStorages.Keys.FirstOrDefault(x => x.Id == imageType.Id);
            if (type != null)
            {
                return ImageStorages[type];
            }
            else return null;
        }
    }
}
