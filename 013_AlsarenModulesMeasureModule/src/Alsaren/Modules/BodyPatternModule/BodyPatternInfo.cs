/*
 * Describes a body pattern by name, category and image path, and supplies its picture on demand.
 * An image passed to the constructor is used as is. Otherwise the first read of ImageSource asks
 * the registered IBodyPatternService to load it from ImagePath and caches it.
 */
using System.Windows.Media;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.BodyPatternModule
{
    public class BodyPatternInfo
    {
        private ImageSource _imageSource;

        public string ImagePath { get; private set; }

        /// <summary>
        /// A null result from the service is not cached, so the next read asks the service again.
        /// </summary>
        public ImageSource ImageSource { get { return _imageSource ?? (_imageSource = LoadImage(ImagePath)); } }

        public string Name { get; set; }

        public string Category { get; private set; }

        public BodyPatternInfo(string name, string category, string imagePath, ImageSource imageSource = null)
        {
            ImagePath = imagePath;
            Name = name;
            Category = category;
            _imageSource = imageSource;
        }

        private static ImageSource LoadImage(string relativePath)
        {
            var service = ServiceManager.Instance.GetService<IBodyPatternService>();
            return service.GetBodyPatternImage(relativePath);
        }
    }
}
