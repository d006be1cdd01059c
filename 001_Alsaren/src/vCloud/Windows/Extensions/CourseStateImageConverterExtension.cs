/*
 * Maps a course state, given as the name of a CourseState member in a string, to a background
 * image. LoadImageHelper loads the bytes for one of five image keys, and BitmapSourceHelper turns
 * those bytes into an image source. ProvideValue serves one static converter, made on first call.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Enums;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class CourseStateImageConverterExtension : MarkupExtension
    {
        private static CourseStateImageConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new CourseStateImageConverter());
        }

        private class CourseStateImageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                byte[] bytes = null;
                // Only string values are matched. A boxed CourseState or any other type skips the
                // switch, so bytes stays null and is passed on as null.
                if (value is string course)
                    switch (course)
                    {
                        // Cases compare against nameof, so the bound string must equal the member
                        // name exactly, letter case included.
                        case nameof(CourseState.CourseCanBeStarted):
                            bytes = LoadImageHelper.LoadImageBytes("StartingCourseStateBg");
                            break;
                        // Started and Offline share one image.
                        case nameof(CourseState.Started):
                        case nameof(CourseState.Offline):
                            bytes = LoadImageHelper.LoadImageBytes("StartCourseStateBg");
                            break;
                        // These four states all show the not-started image.
                        case nameof(CourseState.NotStarted):
                        case nameof(CourseState.Approved):
                        case nameof(CourseState.NoApproval):
                        case nameof(CourseState.Purchased):
                            bytes = LoadImageHelper.LoadImageBytes("NotStartCourseStateBg");
                            break;
                        case nameof(CourseState.RejectApproval):
                            bytes = LoadImageHelper.LoadImageBytes("RejectCourseStateBg");
                            break;
                        default:
                            // Any state name not listed above ends here and gets EndCourseStateBg.
                            bytes = LoadImageHelper.LoadImageBytes("EndCourseStateBg");
                            break;
                    }

                // An empty string goes in the second argument, the slot that
                // BytesToImageSourceWithParamConvertExtension fills with a bound string.
                return vCloud.Windows.Helpers.BitmapSourceHelper.BytesToBitmapSource(bytes, string.Empty);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
