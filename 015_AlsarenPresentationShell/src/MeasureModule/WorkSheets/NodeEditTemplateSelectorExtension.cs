/*
 * Exposes, as a XAML markup extension, a template selector for worksheet tree nodes in edit mode.
 * ProvideValue creates the selector on first use and stores it in a static field, so every use of
 * the extension gets the same instance. The selector maps the node's view-model type to a resource
 * key. Scan, fetus and folder nodes get their WorkSheet.NodeTemplate resources, feature nodes get
 * WorkSheet.NodeEditTemplate.Feature, and anything else gets an empty template.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

#endregion

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class NodeEditTemplateSelectorExtension : MarkupExtension
    {
        #region Static Fields

        /// <summary>
        /// Static, so a single selector is shared by all instances of this extension once the first
        /// ProvideValue call has created it.
        /// </summary>
        private static WorkSheetNodeHeaderTemplateSelector _templateSelector;

        #endregion

        #region Public Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new WorkSheetNodeHeaderTemplateSelector());
        }

        #endregion

        #region Nested Types

        // ReSharper disable ClassNeverInstantiated.Local
        private class WorkSheetNodeHeaderTemplateSelector : DataTemplateSelector
            // ReSharper restore ClassNeverInstantiated.Local
        {
            #region Static Fields

            /// <summary>
            /// Fallback returned for unknown node types and when the container is not a
            /// FrameworkElement.
            /// </summary>
            private static readonly DataTemplate Empty = new DataTemplate();

            #endregion

            #region Public Methods

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var result = Empty;
                var frameworkElement = container as FrameworkElement;

                if (frameworkElement != null)
                {
                    // The type checks run in order and the first match wins. Scan, fetus and
                    // folder results are cast to HierarchicalDataTemplate, so a resource under
                    // those keys that is only a plain DataTemplate yields null.
                    if (item is WSScanNodeVM)
                    {
                        result = frameworkElement.FindResource("WorkSheet.NodeTemplate.Scan") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFetusNodeVM)
                    {
                        result =
                            frameworkElement.FindResource("WorkSheet.NodeTemplate.Fetus") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFolderNodeVM)
                    {
                        result =
                            frameworkElement.FindResource("WorkSheet.NodeTemplate.Folder") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFeatureNodeVM)
                    {
                        // Feature nodes use the NodeEditTemplate key here, where
                        // NodeTemplateSelectorExtension uses WorkSheet.NodeTemplate.Feature.
                        result = frameworkElement.FindResource("WorkSheet.NodeEditTemplate.Feature") as DataTemplate;
                    }
                }
                return result;
            }

            #endregion
        }

        #endregion
    }
}
