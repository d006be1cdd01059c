/*
 * Gives XAML the clip image aspect ratio as a double, read once from the ClipImage/Rate
 * application setting.
 */
using System;
using System.Windows.Markup;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.ClipboardModule.Utilities
{
    [MarkupExtensionReturnType(typeof(double))]
    public class ClipImageAspectRatioExtension : MarkupExtension
    {
        #region Public Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return AspectRatio;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Parsed once and cached for the process.
        /// </summary>
        public static double AspectRatio
        {
            get
            {
                // The value is parsed with the invariant culture, so the default "1.5" reads as
                // one and a half on any locale. If parsing throws, nothing is cached and the next
                // read tries again.
                if (!_clipImageAspectRatio.HasValue)
                {
                    _clipImageAspectRatio = double.Parse
                        (ResourceManager.AppSettings("ClipImage", "Rate", "1.5"), System.Globalization.CultureInfo.InvariantCulture);
                }

                return _clipImageAspectRatio.Value;
            }
        }

        #endregion

        #region Fields

        static double? _clipImageAspectRatio;

        #endregion
    }
}
