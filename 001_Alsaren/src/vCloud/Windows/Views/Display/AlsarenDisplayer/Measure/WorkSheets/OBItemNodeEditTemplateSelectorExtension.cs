/*
 * Hands XAML one shared DataTemplateSelector for the editable tree of OB worksheet items.
 * ProvideValue builds the selector once and returns the cached instance on every later call.
 * SelectTemplate maps fetal feature nodes and averaged scan nodes to hierarchical templates. It
 * maps feature nodes to the editing template "OBFeature", resolving each key from the container's
 * resource scope. Anything else, or a container that is not a FrameworkElement, gets an empty
 * template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class OBItemNodeEditTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Static cache, shared by every use of this extension.
        /// </summary>
        private static WorkSheetNodeHeaderTemplateSelector _templateSelector;

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new WorkSheetNodeHeaderTemplateSelector());
        }

        private class WorkSheetNodeHeaderTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Fallback for unmatched items or containers that are not FrameworkElements.
            /// </summary>
            private static readonly DataTemplate Empty = new DataTemplate();

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                DataTemplate template = Empty;

                FrameworkElement presenter = container as FrameworkElement;
                if (presenter != null)
                {
                    if (item is OBFeaturesFetalNodeVM)
                    {
                        // FindResource throws when the key is absent from the presenter's resource
                        // chain; a resource of another type becomes null through the `as` cast.
                        template = presenter.FindResource("WorkSheet.NodeTemplate.OBFeaturesFetalNode") as HierarchicalDataTemplate;
                    }
                    else if (item is OBFeaturesScanNodeVM)
                    {
                        template = presenter.FindResource("WorkSheet.NodeTemplate.OBFetalAvgScanNode") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFeatureNodeVM)
                    {
                        // Feature nodes get the editing template here, unlike the read-only OB
                        // item selector, which uses the NodeTemplate key.
                        template = presenter.FindResource("WorkSheet.NodeEditTemplate.OBFeature") as DataTemplate;
                    }
                }

                return template;
            }
        }
    }
}
