/*
 * A markup extension that hands XAML a converter shared per thread. It turns a DateTime into a
 * year label, a localized month name or a day number, chosen by a DisplayDateConverterParameter.
 * Static helpers resolve a culture from the Language system setting (default "English") through
 * ServiceManager and TranslateHelper.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class DisplayDateConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// ThreadStatic gives each thread its own cached instance, created lazily by ProvideValue.
        /// </summary>
        [ThreadStatic]
        private static DisplayDateConverterExtension _converter = null;
        public DisplayDateConverterExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns the per-thread shared instance rather than the instance the XAML parser
            // created.
            return _converter ?? (_converter = new DisplayDateConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A value that is not a DateTime, or a parameter of any other type or enum value,
            // yields null. ToDay returns a boxed int, not a string.
            if ((value is DateTime) == true)
            {
                DateTime fullTime = (DateTime)value;

                if (parameter is DisplayDateConverterParameter)
                {
                    switch ((DisplayDateConverterParameter)parameter)
                    {
                        case DisplayDateConverterParameter.ToYear:
                            return GetYearName(fullTime);
                        case DisplayDateConverterParameter.ToMonth:
                            return GetMonthName(fullTime);
                        case DisplayDateConverterParameter.ToDay:
                            return fullTime.Day;
                    }

                }
            }

            return null;
        }

        internal static string GetMonthName(DateTime dateTime)
        {
            string language = "English";
            ISystemSettingValues systemSettingValues = ServiceManager.Instance.GetService<ISystemSettingValues>();
            if (systemSettingValues != null)
            {
                language = systemSettingValues.GetParameterValue("Language");
            }
            // If no culture is found for the language, the method falls back to the month number,
            // so March gives "3".
            System.Globalization.CultureInfo cultureInfo = TranslateHelper.ConvertLanguageToCulture(language);

            if (cultureInfo != null)
            {
                return cultureInfo.DateTimeFormat.GetMonthName(dateTime.Month);
            }
            else
            {
                return string.Format("{0}", dateTime.Month);
            }
        }

        internal static string GetYearName(DateTime dateTime)
        {
            // Yields the year followed by the translated unit word, separated by a space.
            return string.Format("{0} {1}", dateTime.Year, TranslateHelper.Translate("UnitYear", false, false));
        }

        internal static int GetDaysInMonth(Int32 year, Int32 month)
        {
            string language = "English";
            ISystemSettingValues systemSettingValues = ServiceManager.Instance.GetService<ISystemSettingValues>();
            if (systemSettingValues != null)
            {
                language = systemSettingValues.GetParameterValue("Language");
            }
            System.Globalization.CultureInfo cultureInfo = TranslateHelper.ConvertLanguageToCulture(language);

            // Uses that culture's own calendar. Under the Gregorian calendar, year 2024 and month
            // 2 give 29.
            return cultureInfo.Calendar.GetDaysInMonth(year, month);
        }


        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // One-way only, so a TwoWay binding that pushes back throws.
            throw new NotSupportedException();
        }
    }
}
