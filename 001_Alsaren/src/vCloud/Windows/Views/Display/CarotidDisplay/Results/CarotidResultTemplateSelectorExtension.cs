/*
 * Markup extension that gives XAML a data template selector for result nodes. Feature nodes get
 * the CommonResultTemplate resource and IMT nodes get InnerResultTemplate, each found by searching
 * resources upward from the item's container.
 */
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Results;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Results
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class CarotidResultTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Created on the first ProvideValue call and reused afterward, so every XAML use shares
        /// one selector instance.
        /// </summary>
        private static ResultTemplateSelector _resultTemplateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _resultTemplateSelector ?? (_resultTemplateSelector = new ResultTemplateSelector());
        }

        private class ResultTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Feature nodes are checked before IMT nodes. Other item types, or containers that are
            /// not FrameworkElements, fall back to the base selector. FindResource throws when the
            /// key is not found in scope.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if (item is CarotidFeatureNodeViewModel)
                    {
                        return element.FindResource("CommonResultTemplate") as DataTemplate;
                    }

                    if (item is CarotidIMTNodeViewModel)
                    {
                        return element.FindResource("InnerResultTemplate") as DataTemplate;
                    }
                }

                return base.SelectTemplate(item, container);
            }
        }
    }
}
