/*
 * Exposes, as a XAML markup extension, the edit-mode template selector for the OB items tree. One
 * selector is created lazily and shared through a static field. OBFeaturesFetalNodeVM and
 * OBFeaturesScanNodeVM nodes get hierarchical templates, WSFeatureNodeVM leaves get the OBFeature
 * edit template, and anything else gets an empty template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class OBItemNodeEditTemplateSelectorExtension : MarkupExtension
    {
        #region Static Fields

        /// <summary>
        /// Static cache, so repeated ProvideValue calls from any XAML return the same selector.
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
                    // The type checks run in order and the first match wins. The two node cases
                    // are cast to HierarchicalDataTemplate, so a plain DataTemplate under those
                    // keys yields null.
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
                        // This NodeEditTemplate key is the only difference from
                        // OBItemNodeTemplateSelectorExtension, which uses
                        // WorkSheet.NodeTemplate.OBFeature for the same node type.
                        result = frameworkElement.FindResource("WorkSheet.NodeEditTemplate.OBFeature") as DataTemplate;
                    }
                }

                return result;
            }

            #endregion
        }

        #endregion
    }
}
