/*
 * Multi-value converter, usable directly as a XAML markup extension, that picks which of two view
 * models a target binds to. The choice comes from a boolean binding value and a boolean converter
 * parameter, and any unreadable input yields a hidden, disabled view model.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Markup;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Presentation.Shell.TouchPanelModule {
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class DataContextSelectorConverterExtension :
        MarkupExtension, IMultiValueConverter {
        /// <summary>
        ///     不影响绑定的ViewModel
        /// </summary>
        private readonly ViewModel _invisibleViewModel;

        public DataContextSelectorConverterExtension() {
            _invisibleViewModel = new BoolViewModel("DataContextSelectorConverterExtension") {
                IsVisible = false,
                IsEnabled = false,
            };
        }

        private static DataContextSelectorConverterExtension _converter;

        #region Implementation of MarkupExtension

        /// <summary>
        /// Every XAML use returns one lazily created static instance, so all bindings share one
        /// converter and one fallback view model rather than the instance XAML constructed.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return _converter ?? (_converter = new DataContextSelectorConverterExtension());
        }

        #endregion Implementation of MarkupExtension

        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            var result = (ViewModel)_invisibleViewModel;
            // Needs exactly three values (flag, first option, second option) and a non-null
            // parameter. The flag and parameter are formatted as text and parsed with
            // bool.TryParse. With parameter "True", a flag of true returns values[2] and false
            // returns values[1]. With "False", a flag of true returns values[1] and false returns
            // the fallback.
            if (values != null && values.Length == 3 &&
                parameter != null) {
                var binding = string.Format("{0}", values[0]);
                var restoreRaw = string.Format("{0}", parameter);
                if (!string.IsNullOrEmpty(binding) && !string.IsNullOrEmpty(restoreRaw)) {
                    bool binaryValue;
                    bool restore;
                    if (bool.TryParse(binding, out binaryValue) &&
                        bool.TryParse(restoreRaw, out restore)) {
                        var option1 = values[1] as ViewModel;
                        var option2 = values[2] as ViewModel;
                        if (restore) {
                            result = binaryValue ? option2 : option1;
                        } else {
                            result = binaryValue ? option1 : _invisibleViewModel;
                        }
                    }
                }
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

        #endregion Implementation of IMultiValueConverter
    }
}
