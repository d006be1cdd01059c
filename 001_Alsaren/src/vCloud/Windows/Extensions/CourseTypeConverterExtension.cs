/*
 * Turns a CourseAvailability value into a translated label for XAML bindings, and the binding's
 * ConverterParameter chooses which set of texts to use. ProvideValue hands out one converter
 * instance cached in a static field. Convert starts from an empty string and replaces it only when
 * the value is a CourseAvailability and the parameter is Content, Description or ShortDescription.
 * The key chosen there is passed to TranslateHelper.Translate.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class CourseTypeConverterExtension : MarkupExtension
    {
        private static CourseTypeConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new CourseTypeConverter());
        }

        class CourseTypeConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The empty string is the result for a value that is not a CourseAvailability, for
                // unknown parameter text, and for an availability not named in the chosen switch.
                var result = string.Empty;
                if (value is CourseAvailability)
                {
                    var availability = (CourseAvailability)value;
                    // The parameter is compared by its ToString text, so in XAML it is normally a
                    // plain string. Content groups availabilities: Public and Offline both show
                    // the Public label.
                    if (parameter.ToString() == "Content")//类型 展现
                    {
                        switch (availability)
                        {
                            case CourseAvailability.Public:
                            case CourseAvailability.Offline:
                                result = TranslateHelper.Translate("Public");
                                break;
                            case CourseAvailability.Limited:
                                result = TranslateHelper.Translate("Private");
                                break;
                            case CourseAvailability.OnlyMeeting:
                                result = TranslateHelper.Translate("SmallClass");
                                break;
                        }
                    }
                    else if (parameter.ToString() == "Description")//描述 展现
                    {
                        // Description gives each of the four availabilities its own key. For
                        // example, Offline with Description translates
                        // InvitationCourseDescription, whereas under Content the same value
                        // translates Public.
                        switch (availability)
                        {
                            case CourseAvailability.Public:
                                result = TranslateHelper.Translate("PublicCourseDescription");
                                break;
                            case CourseAvailability.Offline:
                                result = TranslateHelper.Translate("InvitationCourseDescription");
                                break;
                            case CourseAvailability.Limited:
                                result = TranslateHelper.Translate("LimitedCourseDescription");
                                break;
                            case CourseAvailability.OnlyMeeting:
                                result = TranslateHelper.Translate("MeetingCourseDescription");
                                break;
                        }
                    }
                    else if (parameter.ToString() == "ShortDescription")//描述 展现(短描述 Tips使用)
                    {
                        // This is the short form used for tips. OnlyMeeting reuses the public
                        // description, while Offline and Limited use their Short keys.
                        switch (availability)
                        {
                            case CourseAvailability.Public:
                            case CourseAvailability.OnlyMeeting:
                                result = TranslateHelper.Translate("PublicCourseDescription");
                                break;
                            case CourseAvailability.Offline:
                                result = TranslateHelper.Translate("InvitationCourseDescriptionShort");
                                break;
                            case CourseAvailability.Limited:
                                result = TranslateHelper.Translate("LimitedCourseDescriptionShort");
                                break;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// The conversion is one-way only; a two-way binding that writes back will throw here.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
