/*
 * Supplies one shared DataTemplateSelector from XAML. The selector picks a node template by the
 * view model type of each item and looks the template up by resource key from the container
 * element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.Results;

namespace Alsaren.Presentation.Shell.MeasureModule.Results
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class NodeTemplateSelectorExtension : MarkupExtension
    {
        private static ResultNodeHeaderTemplateSelector _templateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The static field means every XAML use shares one selector, created on the first
            // request.
            return _templateSelector ??
                    (_templateSelector = new ResultNodeHeaderTemplateSelector());
        }

        private class ResultNodeHeaderTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Fallback for a container that is not a FrameworkElement, or for an item of none of
            /// the three node types.
            /// </summary>
            private static readonly DataTemplate Empty = new DataTemplate();

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                DataTemplate retVal = Empty;
                FrameworkElement element = container as FrameworkElement;
                if (element != null)
                {
                    if (item is FetusNodeVM)
                    {
                        // FindResource searches upward from the container. If the resource it
                        // finds is not a HierarchicalDataTemplate, the cast yields null.
                        retVal = element.FindResource("Measure.Results.NodeTemplate.Fetus") as HierarchicalDataTemplate;
                    }
                    else if (item is FolderNodeVM)
                    {
                        retVal = element.FindResource("Measure.Results.NodeTemplate.Folder") as HierarchicalDataTemplate;
                    }
                    else if (item is FeatureNodeVM)
                    {
                        retVal = element.FindResource("Measure.Results.NodeTemplate.Feature") as HierarchicalDataTemplate;
                    }
                }
                return retVal;
            }
        }
    }
}
