/*
 * Supplies one shared template selector for worksheet tree nodes through a XAML markup extension.
 * ProvideValue creates the selector on first use and returns that same instance on every later
 * use. The selector maps each node view-model type to a resource key, and the fetal compare node
 * types reuse the scan, folder and feature templates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class NodeTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Static, so every use of the extension shares one selector instance.
        /// </summary>
        private static WorkSheetNodeHeaderTemplateSelector _templateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new WorkSheetNodeHeaderTemplateSelector());
        }

        private class WorkSheetNodeHeaderTemplateSelector : DataTemplateSelector
        {
            private static readonly DataTemplate Empty = new DataTemplate();

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var template = Empty;

                // Types are tested in order and the first match wins. An item of no listed type,
                // or a container that is not a FrameworkElement, gets the empty template.
                if (container is FrameworkElement element)
                {
                    if (item is WSScanNodeVM)
                    {
                        // Scan and folder resources are cast to HierarchicalDataTemplate, so a
                        // resource of any other type yields null. Feature resources accept any
                        // DataTemplate.
                        template = element.FindResource("WorkSheet.NodeTemplate.Scan") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFetusNodeVM)
                    {
                        template = element.FindResource("WorkSheet.NodeTemplate.Fetus") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFolderNodeVM)
                    {
                        template = element.FindResource("WorkSheet.NodeTemplate.Folder") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFeatureNodeVM)
                    {
                        template = element.FindResource("WorkSheet.NodeTemplate.Feature") as DataTemplate;
                    }
                    else if (item is FetalCompareScanNodeVM)
                    {
                        template = element.FindResource("WorkSheet.NodeTemplate.Scan") as HierarchicalDataTemplate;
                    }
                    else if (item is FetalCompareFolderNodeVM)
                    {
                        template = element.FindResource("WorkSheet.NodeTemplate.Folder") as HierarchicalDataTemplate;
                    }
                    else if (item is FetalCompareFeatureNodeVM)
                    {
                        template = element.FindResource("WorkSheet.NodeTemplate.Feature") as DataTemplate;
                    }
                }

                return template;
            }
        }
    }
}
