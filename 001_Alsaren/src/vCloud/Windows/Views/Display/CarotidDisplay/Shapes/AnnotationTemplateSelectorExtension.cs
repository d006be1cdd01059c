/*
 * A XAML markup extension that supplies one shared DataTemplateSelector for annotation view
 * models. Text annotations get the AnnotationTextTemplate resource and icon annotations get
 * AnnotationIconTemplate, both looked up from the container element. Any other item falls back to
 * the default selector.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Shapes
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class AnnotationTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Created lazily on the first ProvideValue call and reused by every later use of the
        /// extension in XAML.
        /// </summary>
        private static AnnotationTemplateSelector _annotationTemplateSelector;

        private class AnnotationTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var element = container as FrameworkElement;
                if (element != null)
                {
                    if (item is AnnotationTextViewModel)
                    {
                        // FindResource searches upward from the container's resource scope and
                        // throws if no resource with the key exists.
                        return element.FindResource("AnnotationTextTemplate") as DataTemplate;
                    }
                    if (item is AnnotationIconViewModel)
                    {
                        return element.FindResource("AnnotationIconTemplate") as DataTemplate;
                    }
                }
                // Reached for other item types or a non-FrameworkElement container; the base
                // selector returns null.
                return base.SelectTemplate(item, container);
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _annotationTemplateSelector ?? (_annotationTemplateSelector = new AnnotationTemplateSelector());
        }
    }
}
