/*
 * Supplies one shared DataTemplateSelector to XAML that picks an after-sales template by the
 * runtime type of the bound item, looking the template up through the container's resources.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof (DataTemplateSelector))]
    internal class AfterSalesTerminalTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Created on the first ProvideValue and then returned to every use of the extension, so
        /// all bindings share one selector.
        /// </summary>
        private static AfterSalesTerminalTemplateSelector _templateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new AfterSalesTerminalTemplateSelector());
        }

        private class AfterSalesTerminalTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var ele = container as FrameworkElement;
                if (ele is object)
                {
                    if (item is Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels.UltrasonicMachineViewModel)
                    {
                        return ele.FindResource("AfterSalesUltrasonicMachineTemplate") as DataTemplate;
                    }
                    else if (item is Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels.SonoPostViewModel)
                    {
                        return ele.FindResource("AfterSalesSonoPostTemplate") as DataTemplate;
                    }
                }
                // Reached for any other item type, for a null item, or when the container is not a
                // FrameworkElement; a null item gives an empty type in the message.
                throw new InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
