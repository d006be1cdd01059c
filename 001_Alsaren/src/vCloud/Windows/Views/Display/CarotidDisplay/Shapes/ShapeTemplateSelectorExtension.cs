/*
 * A XAML markup extension that returns one shared DataTemplateSelector for measurement shape view
 * models. Straight-line, area, auto-range and auto-measure view models each get their own
 * template. Plaque detection, intima detection and stenosis view models all share NormalTemplate.
 * Templates are looked up as resources from the container element, and any other item falls back
 * to the default selector.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Shapes
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ShapeTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Created lazily on the first ProvideValue call and then returned to every later use in
        /// XAML.
        /// </summary>
        private static ShapeTemplateSelector _shapeTemplateSelector;

        private class ShapeTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// The type checks run top to bottom and the first match wins, so a view model that
            /// derives from an earlier-listed type would receive that type's template.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var element = container as FrameworkElement;
                if (element != null)
                {
                    if (item is StraightLineShapeViewModel)
                    {
                        return element.FindResource("LineTemplate") as DataTemplate;
                    }
                    if (item is AreaShapeViewModel)
                    {
                        return element.FindResource("AreaTemplate") as DataTemplate;
                    }

                    if (item is AutoRangeShapeViewModel)
                    {
                        return element.FindResource("AutoRangeTemplate") as DataTemplate;
                    }

                    if (item is PlaqueDetectionShapeViewModel)
                    {
                        return element.FindResource("NormalTemplate") as DataTemplate;
                    }
                    if (item is AutoMeasureShapeViewModel)
                    {
                        return element.FindResource("AutoMeasureTemplate") as DataTemplate;
                    }
                    if (item is IntimaDetectionShapeViewModel)
                    {
                        return element.FindResource("NormalTemplate") as DataTemplate;
                    }
                    if (item is StenosisShapeViewModel)
                    {
                        return element.FindResource("NormalTemplate") as DataTemplate;
                    }
                }
                // Reached for unlisted types or a container that is not a FrameworkElement; the
                // base selector returns null.
                return base.SelectTemplate(item, container);
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _shapeTemplateSelector ?? (_shapeTemplateSelector = new ShapeTemplateSelector());
        }
    }
}
