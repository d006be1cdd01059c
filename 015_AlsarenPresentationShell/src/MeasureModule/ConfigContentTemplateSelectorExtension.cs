/*
 * A XAML markup extension hands out one lazily created template selector for config panels. The
 * selector picks a panel's DataTemplate from its view model's type and, for mode panels, from the
 * panel's Id. Templates are looked up by resource key from the container element, so the keys must
 * be reachable from that element's resource scope. Anything unmatched gets a blank shared
 * template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.Config;

namespace Alsaren.Presentation.Shell.MeasureModule
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ConfigContentTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Static, so every use of the extension receives the same selector instance, created on
        /// the first ProvideValue call.
        /// </summary>
        private static ConfigContentTemplateSelector _itemStyleSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _itemStyleSelector ?? (_itemStyleSelector = new ConfigContentTemplateSelector());
        }

        private class ConfigContentTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Shared blank template returned whenever no case matches, so the selector never
            /// returns null on a miss.
            /// </summary>
            static readonly DataTemplate Empty = new DataTemplate();

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var dt1 = Empty;

                // FindResource needs a FrameworkElement; a null container, or any other kind,
                // skips all matching and yields the blank template.
                var fe = (container as FrameworkElement);
                if (fe != null)
                {
                    if (item is ConfigFoldersPanelVM)
                    {
                        // FindResource throws when the key is missing from the reachable
                        // resources, and "as" gives null if the resource is not a DataTemplate.
                        return fe.FindResource("Config.FoldersPanel.DataTemplate") as DataTemplate;
                    }
                    else if (item is ConfigModePanelVM)
                    {
                        // Only these two Id values map to templates; a mode panel with any other
                        // Id falls through to the blank template.
                        if ((item as ConfigModePanelVM).Id == "ConfigAvailableItems")
                        {
                            return fe.FindResource("Config.WorkingItemsPanel.DataTemplate") as DataTemplate;

                        }
                        else if ((item as ConfigModePanelVM).Id == "Measure.AddRemove")
                        {
                            return fe.FindResource("Config.AddRemoveItemsPanel.DataTemplate") as DataTemplate;
                        }
                    }
                }

                return dt1;
            }
        }
    }
}
