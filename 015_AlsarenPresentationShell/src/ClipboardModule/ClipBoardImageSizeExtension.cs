/*
 * Supplies the clip image width or height to XAML as a double, choosing which one from the
 * orientation given to the constructor. The size is computed once from app settings and cached in
 * a static field, which the margin converter also reads.
 */
using System.Windows.Controls;
using Alsaren.Infrastructure;
using System.Windows.Markup;
using System.Windows;
using System.Globalization;

namespace Alsaren.Presentation.Shell.ClipboardModule
{
    [MarkupExtensionReturnType(typeof(double))]
    public class ClipBoardImageSizeExtension : MarkupExtension
    {
        private readonly Orientation _orientation;
        /// <summary>
        /// The cache is shared by every instance, so settings are read only on first use.
        /// </summary>
        private static Size? _clipImageSize;

        internal static Size ClipImageSize
        {
            get
            {
                if (!_clipImageSize.HasValue)
                {
                    double aspectRatio = double.Parse(ResourceManager.AppSettings("ClipImage", "OnMainMonitorAspectRatio", "1.5"), CultureInfo.InvariantCulture);
                    double width = double.Parse(ResourceManager.AppSettings("ClipImage", "Width", "136"), CultureInfo.InvariantCulture);
                    // With the defaults, the width is 136 and the ratio is 1.5, so the height is
                    // 136 / 1.5 ≈ 90.67.
                    double height = width / aspectRatio;
                    _clipImageSize = new Size(width, height);
                }
                return _clipImageSize.Value;
            }
        }

        public ClipBoardImageSizeExtension(Orientation orientation)
        {
            _orientation = orientation;
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // Horizontal returns the width, and any other orientation returns the height.
            return _orientation == Orientation.Horizontal ? ClipImageSize.Width : ClipImageSize.Height;
        }
    }
}
