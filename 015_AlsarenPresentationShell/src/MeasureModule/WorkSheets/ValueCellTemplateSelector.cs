/*
 * Builds, once per selector, a value-cell template bound to one worksheet column, and hands it out
 * for every non-feature-row item. The constructor formats a XAML string with the column index and
 * parses it with XamlReader, choosing an editable toggle-button cell or a read-only content cell.
 * SelectTemplate then returns that single cached template, or a shared empty one for
 * WSFeatureRowVM rows and non-FrameworkElement containers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    // ReSharper disable PartialTypeWithSinglePart
    internal class ValueCellTemplateSelector : DataTemplateSelector
        // ReSharper restore PartialTypeWithSinglePart
    {
        #region Fields

        /// <summary>
        /// Parsed once in the constructor and returned unchanged by every SelectTemplate call, so
        /// all cells using this selector share one template object.
        /// </summary>
        private readonly DataTemplate ValueCellTemplate;

        /// <summary>
        /// Shared blank template returned for feature rows and non-FrameworkElement containers.
        /// </summary>
        private static readonly DataTemplate Empty = new DataTemplate();

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ValueCellTemplateSelector" /> class.
        /// </summary>
        /// <param name="isEditing">
        ///     if set to <c>true</c> [is editing].
        /// </param>
        /// <param name="workingColumnIndex">
        ///     The working column index.
        /// </param>
        public ValueCellTemplateSelector(bool isEditing, int workingColumnIndex)
        {
            // The column index is baked into the binding paths here, so a selector serves exactly
            // one column. A different column needs a new selector.
            ValueCellTemplate = ParseValueCellDataTemplate(isEditing, workingColumnIndex);
        }

        #endregion

        #region Public Methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var result = Empty;
            var frameworkElement = container as FrameworkElement;

            if (frameworkElement != null)
            {
                var wsFeatureRowVm = item as WSFeatureRowVM;
                if (wsFeatureRowVm == null)
                {
                    // This is the same instance each time, not a copy; the per-cell data comes
                    // from the bindings when WPF applies it.
                    return ValueCellTemplate;
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Returns the parsed template. The column value is inserted wherever {0} appears. Braces
        /// meant for XAML are doubled as {{ and }} so string.Format emits single braces.
        /// </summary>
        private DataTemplate ParseValueCellDataTemplate(bool isEditing, int column)
        {
            string templateString;
            if (isEditing)
            {
                // Edit mode: a ToggleButton whose DataContext is Cells[n]. Its IsChecked,
                // Visibility and Command bind to Columns[n].WorkingCommand on the DataContext of
                // the nearest WSFeatureNodeControl ancestor. The fallbacks are false, Collapsed
                // and null when that path cannot be resolved. With column 2 the paths read
                // Cells[2] and Columns[2].WorkingCommand.
                templateString = string.Format(@"<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' 
                                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                                    xmlns:WorkSheetsControls='clr-namespace:Alsaren.Presentation.Shell.MeasureModule.WorkSheets;assembly=Alsaren.Presentation.Shell'
                                    xmlns:extensions='http://www.alsaren.com/xaml/Presentation/Extensions'>
                                    <ToggleButton  
                                                   Content='{{Binding }}'
                                                   ContentTemplate='{{StaticResource WorkSheet.Cell.Value.ContentTemplate}}'
                                                   DataContext='{{Binding Cells[{0}]}}'
                                                   IsChecked='{{Binding Path=DataContext.Columns[{0}].WorkingCommand.IsChecked, Mode=OneWay,RelativeSource={{RelativeSource AncestorType={{x:Type WorkSheetsControls:WSFeatureNodeControl}}}}, FallbackValue=false}}'
                                                   Visibility='{{Binding Path=DataContext.Columns[{0}].WorkingCommand.IsVisible, Converter={{extensions:BoolToVisibilityConverter}},RelativeSource={{RelativeSource AncestorType={{x:Type WorkSheetsControls:WSFeatureNodeControl}}}},FallbackValue={{x:Static Visibility.Collapsed}}}}'
                                                   Command='{{Binding Path=DataContext.Columns[{0}].WorkingCommand, Mode=OneWay,RelativeSource={{RelativeSource AncestorType={{x:Type WorkSheetsControls:WSFeatureNodeControl}}}}, FallbackValue={{x:Null}}}}'
                                                   Style='{{StaticResource WorkSheet.ToggleButton.Style}}'>
                                    </ToggleButton>
                                </DataTemplate>", column);
            }
            else
            {
                // Display mode: a ContentControl showing WorkingCells[n]. It uses the shared value
                // content template and the row-padding margin resource.
                templateString = string.Format(@"<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' 
                                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                                    xmlns:WorkSheetsControls='clr-namespace:Alsaren.Presentation.Shell.MeasureModule.WorkSheets;assembly=Alsaren.Presentation.Shell'
                                    xmlns:extensions='http://www.alsaren.com/xaml/Presentation/Extensions'>
                                        <ContentControl Content='{{Binding WorkingCells[{0}]}}' ContentTemplate='{{StaticResource WorkSheet.Cell.Value.ContentTemplate}}' Margin='{{StaticResource WorkSheet.WorkaroundFixedGridViewRowPadding}}'/>
                                </DataTemplate>", column);
            }

            // The string defines none of the StaticResource keys it uses, so they must be
            // available from resources when the template is loaded. XamlReader.Parse throws on
            // malformed XAML, which would make the constructor fail.
            return XamlReader.Parse(templateString) as DataTemplate;
        }
    }
}
