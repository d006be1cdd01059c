/*
 * Hands XAML one shared DataTemplateSelector that picks worksheet tree node templates by view
 * model type. ProvideValue builds the selector on first use and returns that same instance on
 * every later call. SelectTemplate tests the item against four node types in turn and looks up a
 * keyed template from the container's resource scope. Feature nodes get a plain DataTemplate and
 * the other types get hierarchical ones.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class NodeEditTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Static, so every use of this extension in any XAML shares the selector created by the
        /// first ProvideValue call.
        /// </summary>
        private static WorkSheetNodeHeaderTemplateSelector _templateSelector;

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new WorkSheetNodeHeaderTemplateSelector());
        }

        private class WorkSheetNodeHeaderTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Fallback returned when the container is not a FrameworkElement or the item matches
            /// none of the tested types; a single instance serves all lookups.
            /// </summary>
            private static readonly DataTemplate Empty = new DataTemplate();

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                DataTemplate template = Empty;

                FrameworkElement presenter = container as FrameworkElement;
                if (presenter != null)
                {
                    if (item is WSScanNodeVM)
                    {
                        // FindResource searches upward from the presenter and throws if the key is
                        // missing; the `as` cast yields null when the resource is not a
                        // HierarchicalDataTemplate.
                        template = presenter.FindResource("WorkSheet.NodeTemplate.Scan") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFetusNodeVM)
                    {
                        template = presenter.FindResource("WorkSheet.NodeTemplate.Fetus") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFolderNodeVM)
                    {
                        template = presenter.FindResource("WorkSheet.NodeTemplate.Folder") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFeatureNodeVM)
                    {
                        template = presenter.FindResource("WorkSheet.NodeEditTemplate.Feature") as DataTemplate;
                    }
                }

                return template;
            }
        }
    }
}
