/*
 * XAML markup extension that chooses item templates for network interface view models.
 * ProvideValue returns one static selector, created on first use and shared by every use. The
 * selector looks up named DataTemplate resources from the container element upward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using vCloud.Windows.CartSystem.Network;

namespace vCloud.Windows.Views.CartSystem.Network
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class NetworkTemplateSelectorExtension : MarkupExtension
    {
        #region Fields

        private static NetworkTemplateSelector _networkTemplateSelector;

        #endregion

        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The selector holds no per-use state, so a single cached instance can serve every
            // list that uses this extension.
            return _networkTemplateSelector ?? (_networkTemplateSelector = new NetworkTemplateSelector());
        }

        #endregion

        #region Nested Class

        private class NetworkTemplateSelector: DataTemplateSelector
        {
            #region Methods

            /// <summary>
            /// Returns null through the base selector when the container is not a FrameworkElement
            /// or the item matches no case. FindResource throws if a named resource cannot be
            /// found.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var containerElement = container as FrameworkElement;

                if (containerElement != null)
                {
                    // The wireless check runs first, so a wireless item gets its own template even
                    // if it would also match the later check.
                    if (item is WirelessInterfaceViewModel)
                    {
                        return containerElement.FindResource("WirelessInterfaceTemplate") as DataTemplate;
                    }
                    if (item is NetworkInterfaceViewModel networkInterfaceViewModel)
                    {
                        // Editable interfaces get NetworkInterfaceTemplate; others get
                        // NoEditNetworkInterfaceTemplate.
                        if (networkInterfaceViewModel.IsEditEnable)
                        {
                            return containerElement.FindResource("NetworkInterfaceTemplate") as DataTemplate;
                        }

                        return containerElement.FindResource("NoEditNetworkInterfaceTemplate") as DataTemplate;
                    }
                }

                return base.SelectTemplate(item, container);
            }

            #endregion
        }

        #endregion
    }
}
