/*
 * Exposes, as a XAML markup extension, the display-mode template selector for the OB items tree. A
 * single selector is created on the first ProvideValue and reused through a static field. Fetal
 * and averaged-scan nodes map to hierarchical templates, WSFeatureNodeVM leaves map to
 * WorkSheet.NodeTemplate.OBFeature, and everything else gets an empty template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class OBItemNodeTemplateSelectorExtension : MarkupExtension
    {
        #region Static Fields

        /// <summary>
        /// Holds the one shared selector once the first ProvideValue has created it.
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

            private static readonly DataTemplate Empty = new DataTemplate();

            #endregion

            #region Public Methods

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var result = Empty;
                var frameworkElement = container as FrameworkElement;

                if (frameworkElement != null)
                {
                    // Evaluated in order and the first matching type decides. The node templates
                    // are cast to HierarchicalDataTemplate and become null if the resource is only
                    // a DataTemplate.
                    if (item is OBFeaturesFetalNodeVM)
                    {
                        result = frameworkElement.FindResource("WorkSheet.NodeTemplate.OBFeaturesFetalNode") as HierarchicalDataTemplate;
                    }
                    else if (item is OBFeaturesScanNodeVM)
                    {
                        result =
                            frameworkElement.FindResource("WorkSheet.NodeTemplate.OBFetalAvgScanNode") as HierarchicalDataTemplate;
                    }
                    else if (item is WSFeatureNodeVM)
                    {
                        // Feature leaves use the display key here, and
                        // OBItemNodeEditTemplateSelectorExtension uses the NodeEditTemplate key
                        // instead.
                        result =
                            frameworkElement.FindResource("WorkSheet.NodeTemplate.OBFeature") as DataTemplate;
                    }
                }

                return result;
            }

            #endregion
        }

        #endregion
    }
}
