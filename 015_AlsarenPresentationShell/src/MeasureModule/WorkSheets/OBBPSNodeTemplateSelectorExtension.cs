/*
 * Exposes, as a XAML markup extension, a template selector for the OB BPS tree. The selector is
 * created on the first ProvideValue and cached in a static field shared by all uses.
 * FetalBPSInfoNodeVm items get the hierarchical OBBPSNode template, FetalBPSItemVm items get the
 * BPSItemNode template, and anything else gets an empty template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class OBBPSNodeTemplateSelectorExtension : MarkupExtension
    {
        #region Static Fields

        /// <summary>
        /// Shared by every instance of the extension after the first ProvideValue call creates it.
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
                    // FetalBPSInfoNodeVm is checked first, so an item matching both types gets the
                    // OBBPSNode template. A resource under that key that is not a
                    // HierarchicalDataTemplate gives null.
                    if (item is FetalBPSInfoNodeVm)
                    {
                        result = frameworkElement.FindResource("WorkSheet.NodeTemplate.OBBPSNode") as HierarchicalDataTemplate;
                    }
                    else if (item is FetalBPSItemVm)
                    {
                        result =
                            frameworkElement.FindResource("WorkSheet.NodeTemplate.BPSItemNode") as DataTemplate;
                    }
                }

                // Empty for other item types or when the container is not a FrameworkElement.
                return result;
            }

            #endregion
        }

        #endregion
    }
}
