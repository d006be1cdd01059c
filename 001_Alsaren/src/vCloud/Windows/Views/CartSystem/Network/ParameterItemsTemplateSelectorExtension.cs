/*
 * XAML markup extension that provides one static DataTemplateSelector for parameter item view
 * models. The selector maps each of four view model types to a named DataTemplate resource. It
 * searches resources from the container element upward and falls back to the base selector for
 * anything else.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;

namespace vCloud.Windows.Views.CartSystem.Network
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ParameterItemsTemplateSelectorExtension : MarkupExtension
    {
        #region Fields

        private static ParameterItemsTemplateSelector _parameterItemsTemplateSelector;

        #endregion

        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Created on first use and then returned to every caller, so all bindings share one
            // selector; this works because the selector keeps no state.
            return _parameterItemsTemplateSelector ?? (_parameterItemsTemplateSelector = new ParameterItemsTemplateSelector());
        }

        #endregion

        #region Nested Class

        private class ParameterItemsTemplateSelector: DataTemplateSelector
        {
            #region Methods

            /// <summary>
            /// The type checks run in a fixed order and the first match wins. For example, a
            /// BoolViewModel gets "BoolDataTemplate" before any later check is tried. A
            /// non-FrameworkElement container or an unmatched item goes to the base selector, which
            /// returns null. FindResource throws when a key is not found.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var containerElement = container as FrameworkElement;

                if (containerElement != null)
                {
                    if (item is BoolViewModel)
                    {
                        return containerElement.FindResource("BoolDataTemplate") as DataTemplate;
                    }

                    if (item is IpAddressViewModel)
                    {
                        return containerElement.FindResource("IpAddressDataTemplate") as DataTemplate;
                    }

                    if (item is SingleStringViewModel)
                    {
                        return containerElement.FindResource("SingleStringDataTemplate") as DataTemplate;
                    }

                    if (item is SingleButtonViewModel)
                    {
                        return containerElement.FindResource("SingleButtonDataTemplate") as DataTemplate;
                    }
                }

                return base.SelectTemplate(item, container);
            }

            #endregion
        }

        #endregion
    }
}
