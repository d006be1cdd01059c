/*
 * A value converter turns a Unit into the text of its GetDescription extension for display. Any
 * non-Unit value, including null, becomes an empty string. A single static instance is served to
 * every XAML use through ProvideValue.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.MeasureModule;

namespace Alsaren.Presentation.Shell.MeasureModule
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class UnitToDesciptionConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Starts null and is filled on the first ProvideValue call; later calls return that same
        /// instance.
        /// </summary>
        private static UnitToDesciptionConverterExtension _converter = null;

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The type test also rejects null, so a binding without a value yields "" instead of
            // throwing.
            if (value is Unit)
            {
                return ((Unit)value).GetDescription();
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself as the converter lets XAML use the class directly as a markup
            // extension.
            return _converter ?? (_converter = new UnitToDesciptionConverterExtension());
        }
    }
}
