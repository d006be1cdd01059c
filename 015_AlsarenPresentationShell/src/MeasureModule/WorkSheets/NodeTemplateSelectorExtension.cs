/*
 * Exposes, as a XAML markup extension, the template selector for worksheet tree nodes in display
 * mode. The selector is built lazily on the first ProvideValue and kept in a static field, so all
 * uses share it. It maps node view-model types to resource keys. Fetal-compare scan, folder and
 * feature nodes reuse the same Scan, Folder and Feature templates as the ordinary worksheet nodes.
 * Unmatched items get an empty template.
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
    public class NodeTemplateSelectorExtension : MarkupExtension
    {
        #region Static Fields

        /// <summary>
        /// Created once on the first ProvideValue call and then returned to every later caller.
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
            /// Returned when no type check matches or the container is not a FrameworkElement.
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
                    // Checked in order and the first match wins. The scan, fetus and folder keys
                    // are cast to HierarchicalDataTemplate, so a plain DataTemplate stored under
                    // those keys would come back as null.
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
                        // Feature nodes are leaves here, so a plain DataTemplate cast is used
                        // rather than the hierarchical one.
                        result = frameworkElement.FindResource("WorkSheet.NodeTemplate.Feature") as DataTemplate;
                    }
                    else if (item is FetalCompareScanNodeVM)
                    {
                        // Fetal-compare scan nodes share the ordinary scan template, so both kinds
                        // of node render alike. The folder and feature branches below do the same.
                        result = frameworkElement.FindResource("WorkSheet.NodeTemplate.Scan") as HierarchicalDataTemplate;
                    }
                    else if (item is FetalCompareFolderNodeVM)
                    {
                        result = frameworkElement.FindResource("WorkSheet.NodeTemplate.Folder") as HierarchicalDataTemplate;
                    }
                    else if (item is FetalCompareFeatureNodeVM)
                    {
                        result = frameworkElement.FindResource("WorkSheet.NodeTemplate.Feature") as DataTemplate;
                    }
                }

                // Stays Empty for any item that matched none of the seven type checks.
                return result;
            }

            #endregion
        }

        #endregion
    }
}
