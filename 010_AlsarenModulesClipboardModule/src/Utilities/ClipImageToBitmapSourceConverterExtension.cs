/*
 * Turns a clip image into a bitmap for WPF bindings, picking the thumbnail or the full snapshot by
 * the converter parameter. An image that implements IInstantPreview and has a cached bitmap
 * returns that bitmap. Otherwise the matching file under the default image buffer is loaded
 * through ClipboardUtility, which yields null when the file is absent. The markup extension hands
 * out one converter instance per thread.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using System.Globalization;
using Alsaren.Modules.ClipboardModule.Models;
using System.Windows;

namespace Alsaren.Modules.ClipboardModule.Utilities
{
    public enum SourceType
    {
        Snapshot,
        Thumbnail,
    }

    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ClipImageToBitmapSourceConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// ThreadStatic keeps a separate cached converter for each thread that evaluates the markup
        /// extension.
        /// </summary>
        [ThreadStatic]
        static ClipImageToBitmapSourceConverterExtension _converter;

        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            var clipImage = value as ClipImageSource;
            SourceType source;
            // The parameter must parse as a SourceType name or number. Enum.TryParse also accepts
            // undefined numbers such as "5", and those take the snapshot branch because only
            // Thumbnail is tested.
            if (clipImage != null && parameter != null && Enum.TryParse(parameter.ToString(), out source))
            {
                var instantPreview = clipImage as IInstantPreview;
                if (source == SourceType.Thumbnail)
                {
                    if (instantPreview != null && instantPreview.ThumbnailCache != null)
                    {
                        return instantPreview.ThumbnailCache;
                    }
                    else
                    {
                        var thumbnailPath = clipImage.GetThumbnailFilePath();
                        return ClipboardUtility.CreateBitmapImage(thumbnailPath);
                    }
                }
                else
                {
                    if (instantPreview != null && instantPreview.PreviewCache != null)
                    {
                        return instantPreview.PreviewCache;
                    }
                    else
                    {
                        var snapshotPath = clipImage.GetSnapshotFilePath();
                        return ClipboardUtility.CreateBitmapImage(snapshotPath);
                    }
                }
            }
            else
            {
                // A value that is not a clip image, or a missing or unparsable parameter, yields
                // UnsetValue so the binding falls back to its own fallback value.
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotImplementedException();
        }

        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new ClipImageToBitmapSourceConverterExtension());
        }
    }
}
