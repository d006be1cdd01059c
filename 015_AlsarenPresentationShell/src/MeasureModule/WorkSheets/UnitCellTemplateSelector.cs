/*
 * Picks the unit-column cell template for the worksheet grid. The constructor's editing flag
 * selects an edit or display resource key. WSFeatureRowVM rows and non-FrameworkElement containers
 * get a shared empty template.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    // ReSharper disable PartialTypeWithSinglePart
    internal class UnitCellTemplateSelector : DataTemplateSelector
        // ReSharper restore PartialTypeWithSinglePart
    {
        /// <summary>
        /// Single blank template shared across instances and returned for feature rows.
        /// </summary>
        private static readonly DataTemplate Empty = new DataTemplate();

        #region Fields

        private readonly bool _isEditing;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="UnitCellTemplateSelector" /> class.
        /// </summary>
        /// <param name="isEditing">
        ///     if set to <c>true</c> [is editing].
        /// </param>
        public UnitCellTemplateSelector(bool isEditing)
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
                // The suffix is computed before the row check, although feature rows never use it.
                var editString = string.Empty;
                if (_isEditing)
                {
                    editString = "Edit";
                }
                var specialNameCellVm = item as WSFeatureRowVM;
                if (specialNameCellVm != null)
                {
                    result = Empty;
                }
                else
                {
                    // For example, an editing selector looks up
                    // WorkSheet.CellTemplate.UnitColumn.EditTemplate, and a non-editing one looks
                    // up WorkSheet.CellTemplate.UnitColumn.Template. An unknown key makes
                    // FindResource throw.
                    return frameworkElement.FindResource(string.Format("WorkSheet.CellTemplate.UnitColumn.{0}Template",
                                                                       editString)) as DataTemplate;
                }
            }

            return result;
        }

        #endregion
    }
}
