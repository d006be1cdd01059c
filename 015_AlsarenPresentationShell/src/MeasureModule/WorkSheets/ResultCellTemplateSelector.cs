/*
 * Picks the result-column cell template for the worksheet grid. The editing flag given at
 * construction chooses between the edit and display resource keys. WSFeatureRowVM items and
 * non-FrameworkElement containers get a shared empty template.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    // ReSharper disable PartialTypeWithSinglePart
    internal class ResultCellTemplateSelector : DataTemplateSelector
        // ReSharper restore PartialTypeWithSinglePart
    {
        /// <summary>
        /// Blank template shared by all instances, returned for feature rows and unusable
        /// containers.
        /// </summary>
        private static readonly DataTemplate Empty = new DataTemplate();

        #region Fields

        private readonly bool _isEditing;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ResultCellTemplateSelector" /> class.
        /// </summary>
        /// <param name="isEditing">
        ///     if set to <c>true</c> [is editing].
        /// </param>
        public ResultCellTemplateSelector(bool isEditing)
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
                var featureRowVm = item as WSFeatureRowVM;
                // Only non-feature-row items get a looked-up template. A WSFeatureRowVM falls
                // through to Empty.
                if (featureRowVm == null)
                {
                    var editString = string.Empty;
                    if (_isEditing)
                    {
                        editString = "Edit";
                    }
                    // With _isEditing true the key is
                    // WorkSheet.CellTemplate.ResultColumn.EditTemplate; with it false it is
                    // WorkSheet.CellTemplate.ResultColumn.Template. FindResource throws when the
                    // key is missing.
                    return frameworkElement.FindResource(string.Format("WorkSheet.CellTemplate.ResultColumn.{0}Template",
                                                                       editString)) as DataTemplate;
                }
            }

            return result;
        }

        #endregion
    }
}
