/*
 * Hands XAML one shared DataTemplateSelector for the read-only tree of OB worksheet items.
 * ProvideValue creates the selector on first use and reuses it afterwards. SelectTemplate checks
 * the item type and pulls a keyed template from the container's resources. Its mapping matches the
 * editable OB selector, except that feature nodes resolve to the display template
 * "WorkSheet.NodeTemplate.OBFeature" instead of the edit one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class OBItemNodeTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// One selector instance shared by all uses of the extension.
        /// </summary>
        private static WorkSheetNodeHeaderTemplateSelector _templateSelector;

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new WorkSheetNodeHeaderTemplateSelector());
        }

        private class WorkSheetNodeHeaderTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Returned when nothing matches or the container is not a FrameworkElement.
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
                        // Lookup walks up from the presenter and throws on a missing key; a
                        // wrongly typed resource yields null.
                        template = presenter.FindResource("WorkSheet.NodeTemplate.OBFeaturesFetalNode") as HierarchicalDataTemplate;
                    }
                    else if (item is OBFeaturesScanNodeVM)
                    {
                        template = presenter.FindResource("WorkSheet.NodeTemplate.OBFetalAvgScanNode") as HierarchicalDataTemplate;
                    }
                    else if(item is WSFeatureNodeVM)
                    {
                        // Display template for feature nodes; a resource under this key that is
                        // not a DataTemplate comes back as null.
                        template = presenter.FindResource("WorkSheet.NodeTemplate.OBFeature") as DataTemplate;
                    }
                }

                return template;
            }
        }
    }
}
