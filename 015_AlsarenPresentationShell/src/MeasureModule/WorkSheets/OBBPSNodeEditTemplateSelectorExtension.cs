/*
 * Exposes one shared DataTemplateSelector for worksheet tree nodes as a XAML markup extension. The
 * selector picks a template by the item's view-model type. It looks up the resource key from the
 * item's container, so templates defined anywhere in that container's resource scope are found.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class OBBPSNodeEditTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Created on the first ProvideValue call and then shared by every XAML reference.
        /// </summary>
        static private WorkSheetNodeHeaderTemplateSelector _templateSelector = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new WorkSheetNodeHeaderTemplateSelector());
        }

        private class WorkSheetNodeHeaderTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Returned when the container is not a FrameworkElement or the item is neither node
            /// type, so those cases never yield null.
            /// </summary>
            static readonly DataTemplate Empty = new DataTemplate();

            public override DataTemplate SelectTemplate(Object item, DependencyObject container)
            {
                var template = Empty;
                var itemControl = container as FrameworkElement;

                if(itemControl!=null)
                {
                    // FetalBPSInfoNodeVm is tested first, so an item matching both types gets the
                    // hierarchical edit template. FindResource throws if a key is not found in
                    // scope.
                    if (item is FetalBPSInfoNodeVm)
                    {
                        template = itemControl.FindResource("WorkSheet.NodeEditTemplate.OBBPSNode") as HierarchicalDataTemplate;
                    }
                    else if (item is FetalBPSItemVm)
                    {
                        template = itemControl.FindResource("WorkSheet.NodeTemplate.BPSItemNode") as DataTemplate;
                    }
                }

                return template;
            }
        }
    }
}
