/*
 * Translates UI text in XAML, either once when the extension is evaluated or live through a OneWay
 * binding whose converter is this class's shared instance. ProvideValue returns a translated Name
 * when no Path is set; otherwise it builds a binding that routes the bound value through Convert.
 * SetLocalizationBinding builds the same kind of binding in code against an element's DataContext.
 * Convert turns the value into a string, applies an optional Ignore: or StringFormat: parameter,
 * remaps a few keys, and passes the result through TranslateHelper.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Extensions
{
    public class LocalizationExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared converter placed on every binding this class builds, created in the static
        /// constructor.
        /// </summary>
        public static LocalizationExtension Converter { get; private set; }
        /// <summary>
        /// Prefixes that Convert looks for at the start of a string ConverterParameter.
        /// </summary>
        private static string Ignore = "Ignore:";
        private static string StringFormat = "StringFormat:";
        static LocalizationExtension()
        {
            Converter = new LocalizationExtension();
        }

        private bool _ignoreWhiteSpace = true;
        private DependencyObject _uiElement;
        private DependencyProperty _targetProperty;

        public string Name { get; set; }
        public string Path { get; set; }

        public string ElementName { get; set; }

        public object Source { get; set; }
        public bool TemplateBinding { get; set; }

        public bool SelfBinding { get; set; }


        public bool IgnoreWhiteSpace
        {
            get { return _ignoreWhiteSpace; }
            set { _ignoreWhiteSpace = value; }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget provider = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            _uiElement = provider.TargetObject as DependencyObject;
            // Returns the extension itself rather than a value when the target isn't a
            // DependencyObject or the property isn't a DependencyProperty.
            if (_uiElement == null)
            {
                return this;
            }

            _targetProperty = provider.TargetProperty as DependencyProperty;
            if (_targetProperty == null)
            {
                return this;
            }
            else
            {
                // With no Path, the translation of Name is computed once here and doesn't follow
                // later changes.
                if (string.IsNullOrEmpty(Path))
                {
                    return TranslateHelper.Translate(Name);
                }

                Binding binding = new Binding()
                {
                    Path = new PropertyPath(Path),
                    Mode = BindingMode.OneWay,
                    Converter = Converter,
                };

                if (!(Source is null))
                {
                    binding.Source = Source;
                }

                if (TemplateBinding)
                {
                    binding.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
                }

                // Checked after TemplateBinding, so when both flags are true the Self relative
                // source replaces the templated-parent one.
                if (SelfBinding)
                {
                    binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);

                }

                if (!string.IsNullOrEmpty(ElementName))
                {
                    binding.ElementName = ElementName;
                }

                // Lets the Binding resolve itself against the same target object and property, and
                // returns what WPF attaches to the target.
                return binding.ProvideValue(serviceProvider);
            }
        }

        public void SetLocalizationBinding(FrameworkElement targetElement, DependencyProperty targetProperty)
        {
            // Source is the DataContext object at the time of the call, so the binding doesn't
            // follow a DataContext set later.
            Binding binding = new Binding()
            {
                Path = new PropertyPath(Path),
                Mode = BindingMode.OneWay,
                Source = targetElement.DataContext,
                Converter = Converter,
            };

            targetElement.SetBinding(targetProperty, binding);
        }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string orgin = string.Format(culture, "{0}", value);
            // The parameter rules run only for a string ConverterParameter and a non-empty value;
            // the bindings built in this class set no parameter.
            if (parameter is string formatValue && !string.IsNullOrEmpty(orgin))
            {
                if (formatValue.StartsWith(Ignore))
                {
                    var input = formatValue.Remove(0, Ignore.Length);
                    // This is an exact, case-sensitive match. With parameter "Ignore:None" and
                    // value None, the result is an empty string; an empty name after the prefix
                    // skips the check.
                    if (!string.IsNullOrEmpty(input) && string.Equals(orgin, input))
                    {
                        return string.Empty;
                    }
                }
                else if (formatValue.StartsWith(StringFormat))
                {
                    var format = formatValue.Remove(0, StringFormat.Length);

                    if (!string.IsNullOrEmpty(format))
                    {
                        try
                        {
                            // Both the format and the value are translated first, e.g.
                            // "StringFormat:Title {0}" gives string.Format(Translate("Title {0}"),
                            // Translate(value)).
                            return string.Format(TranslateHelper.Translate(format), TranslateHelper.Translate(orgin));
                        }
                        catch (Exception ex)
                        {
                            // A bad format is logged, and conversion falls through to the plain
                            // translation below.
                            Logger.WriteLineError(string.Format("Invalid string format:{0} ex:{1}", format, ex));
                        }
                    }
                }
            }
            // Compared case-insensitively; this yields the local IP followed by ":9096" instead of
            // a translation.
            if (orgin.ToLower() == "localhost")
            {
                return LocalIpHelper.GetLocalIP() + ":9096";
            }
            // Only in the all-in-one configuration are these three values sent to the translation
            // keys below.
            if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion)
            {
                if (orgin.ToLower() == "nickname")
                {
                    return TranslateHelper.Translate("FullName");
                }
                if (orgin.ToLower() == "remotereport")
                {
                    return TranslateHelper.Translate("USReport");
                }
                if (orgin.ToLower() == "administrator")
                {
                    return TranslateHelper.Translate("Administrator");
                }
            }

            // A null value arrives here as an empty string, since the formatting at the top turns
            // null into "".
            return TranslateHelper.Translate(orgin);
        }

        /// <summary>
        /// Applies the same forward translation to the value coming back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
