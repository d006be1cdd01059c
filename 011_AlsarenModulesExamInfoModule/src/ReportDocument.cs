/*
 * Base report document: a name set by subclasses plus a list of reference images that callers can
 * read but only extend through AddImage.
 */
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.ExamInfoModule
{
    public class ReportDocument : NotificationObject, INamedObject<string>
    {
        /// <summary>
        /// Images added to document as reference
        /// </summary>
        private readonly NotificationList<BitmapSource> _images;

        public IReadableList<BitmapSource> Images
        {
            get { return _images; }
        }

        public string Name { get; protected set; }

        public ReportDocument()
        {
            // The null handler is cast to select the constructor overload taking a
            // CollectionChangedEventHandler, so the list starts with no change callback.
            _images = new NotificationList<BitmapSource>((CollectionChangedEventHandler<BitmapSource>)null);
        }

        public void AddImage(BitmapSource image)
        {
            _images.Add(image);
        }
    }
}
