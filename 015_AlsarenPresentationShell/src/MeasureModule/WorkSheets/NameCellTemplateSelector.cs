/*
 * Supplies the measure-name column template for the worksheet grid. WSFeatureRowVM rows receive a
 * shared empty template. Every other item receives the resource found from the container under a
 * fixed key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    // ReSharper disable PartialTypeWithSinglePart
    internal class NameCellTemplateSelector : DataTemplateSelector
        // ReSharper restore PartialTypeWithSinglePart
    {
        /// <summary>
        /// Blank template shared by all instances, used for feature rows and non-FrameworkElement
        /// containers.
        /// </summary>
        private static readonly DataTemplate Empty = new DataTemplate();

        #region Public Methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var result = Empty;
            var frameworkElement = container as FrameworkElement;

            if (frameworkElement != null)
            {
                var specialNameCellVm = item as WSFeatureRowVM;
                if (specialNameCellVm != null)
                {
                    result = Empty;
                }
                else
                {
                    // The formatted key is WorkSheet.CellTemplate.MeasureNameColumn.Template.
                    // FindResource throws if it cannot be found.
                    return frameworkElement.FindResource(string.Format("WorkSheet.CellTemplate.{0}Column.Template",
                                                                       "MeasureName")) as DataTemplate;
                }
            }

            return result;
        }

        #endregion
    }
}
