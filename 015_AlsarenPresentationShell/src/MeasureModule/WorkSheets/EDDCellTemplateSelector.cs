/*
 * Picks the cell template for the EDD column of the worksheet grid. WSFeatureRowVM rows get a
 * shared empty template. Any other item gets a template looked up by key from the resources
 * reachable from the container. The edit suffix in that key is always empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    // ReSharper disable PartialTypeWithSinglePart
    internal class EDDCellTemplateSelector : DataTemplateSelector
        // ReSharper restore PartialTypeWithSinglePart
    {
        /// <summary>
        /// One blank template shared by every instance of this selector. It is returned for feature
        /// rows and when the container is not a FrameworkElement.
        /// </summary>
        private static readonly DataTemplate Empty = new DataTemplate();

        #region Fields

        private readonly bool _isEditing;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="EDDCellTemplateSelector" /> class.
        /// </summary>
        /// <param name="isEditing">
        ///     if set to <c>true</c> [is editing].
        /// </param>
        public EDDCellTemplateSelector(bool isEditing)
        {
            _isEditing = isEditing;
        }

        #endregion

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
                    var editString = string.Empty;
                    // With editString empty, the key becomes
                    // WorkSheet.CellTemplate.EDDColumn.Template. FindResource throws if no
                    // resource has that key. The as-cast yields null if the resource found is not
                    // a DataTemplate.
                    return
                        frameworkElement.FindResource(string.Format("WorkSheet.CellTemplate.{0}Column.{1}Template",
                                                                    "EDD", editString)) as DataTemplate;
                }
            }

            return result;
        }

        #endregion
    }
}
