/*
 * A XAML markup extension hands out one shared template selector for measurement items. It unwraps
 * a TopItemVM to its inner ItemVM and picks a DataTemplate by that inner view model's type. Five
 * specific types get their own template, and any other non-null inner item gets a general item
 * template. A null inner item, a non-TopItemVM item or a non-FrameworkElement container gets a
 * blank template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using Alsaren.Modules.MeasureModule.View.Menus;
using Alsaren.Modules.MeasureModule.View.Specifics;
using Alsaren.Presentation.ViewModels.Measurement.Specifics;

namespace Alsaren.Presentation.Shell.MeasureModule
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ItemContentTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Static, so all uses of the extension share one selector instance, created on the first
        /// ProvideValue call.
        /// </summary>
        private static ItemContentTemplateSelector _itemStyleSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _itemStyleSelector ?? (_itemStyleSelector = new ItemContentTemplateSelector());
        }

        private class ItemContentTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Blank fallback, returned when the item cannot be unwrapped or the container cannot
            /// look up resources.
            /// </summary>
            static readonly DataTemplate Empty = new DataTemplate();

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var dt1 = Empty;

                var fe = (container as FrameworkElement);
                // Only TopItemVM items are handled; any other item type, or null, falls to the
                // blank template.
                var itemVM = item as TopItemVM;
                if (fe != null && itemVM != null)
                {
                    var baseItem = itemVM.ItemVM;
                    if (baseItem != null)
                    {
                        // Checks run in this order and the first "is" match wins, so a type
                        // deriving from one of these gets that type's template.
                        if (baseItem is PsadVM)
                        {
                            return fe.FindResource("Measure.Item.Content.Psad.DataTemplate") as DataTemplate;
                        }
                        else if (baseItem is HrVM)
                        {
                            return fe.FindResource("Measure.Item.Content.HR.DataTemplate") as DataTemplate;
                        }
                        else if (baseItem is HipTwoAngleVM)
                        {
                            return fe.FindResource("Measure.Item.Content.HipTwoAngle.DataTemplate") as DataTemplate;
                        }
                        else if (baseItem is VasPlaquesVM)
                        {
                            return fe.FindResource("Measure.Item.Content.VasPlaques.DataTemplate") as DataTemplate;
                        }
                        else if (baseItem is PisaVM)
                        {
                            return fe.FindResource("Measure.Item.Content.Pisa.DataTemplate") as DataTemplate;
                        }
                        // Every other non-null inner view model shares this general content
                        // template.
                        return fe.FindResource("Measure.Item.Content.DataTemplate") as DataTemplate;
                    }
                }

                return dt1;
            }
        }
    }
}
