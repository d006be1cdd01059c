/*
 * Markup extension and one-way converter that looks up a named item. Convert returns TryGetItem on
 * the bound INamedList<NamedViewModelBase>, using the converter parameter string as the key.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Presentation.Shell.FourD
{
    public class TryGetValueConverterExtension : MarkupExtension, IValueConverter
    {
        #region Singleton Factory

        /// <summary>
        /// ThreadStatic gives each thread its own instance, created lazily by ProvideValue and then
        /// reused by every later XAML use on that thread.
        /// </summary>
        [ThreadStatic] private static TryGetValueConverterExtension _converter;

        #endregion

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var list = value as INamedList<NamedViewModelBase>;
            var strParameter = parameter as string;
            // A value that is not such a list, or a null or empty parameter, yields null.
            if (list != null && !string.IsNullOrEmpty(strParameter))
            {
                return list.TryGetItem(strParameter);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new TryGetValueConverterExtension());
        }
    }
}
