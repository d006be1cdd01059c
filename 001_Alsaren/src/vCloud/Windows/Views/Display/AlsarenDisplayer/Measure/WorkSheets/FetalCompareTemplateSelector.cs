/*
 * Chooses the cell templates for the unit, value, GA and EDD columns of a worksheet grid. When the
 * container is a FrameworkElement, each selector adds the item to the base class's DataList. It
 * then returns an empty template for WSFeatureRowVM rows and a column template for any other item.
 * Unit, GA and EDD templates are looked up by resource key from the container element. The value
 * template is built once per selector from XAML text formatted with a column index.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    /// <summary>
    /// Chooses between the editing and the read-only unit-column template, fixed by the flag given
    /// at construction.
    /// </summary>
    internal class UnitCellTemplateSelector : WorkSheetDataTemplateSelectorBase
    {
        private readonly bool _isEditing;

        public UnitCellTemplateSelector(bool isEditing)
        {
            _isEditing = isEditing;
        }

        /// <summary>
        /// Shared template with no content, returned for feature rows and for containers that are
        /// not FrameworkElements, so such cells render nothing.
        /// </summary>
        private static readonly DataTemplate Empty = new DataTemplate();

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var template = Empty;
            // A container that is not a FrameworkElement cannot look up resources, so it falls
            // through to Empty and the item is not added to DataList.
            if (container is FrameworkElement element)
            {
                // The key becomes WorkSheet.CellTemplate.UnitColumn.EditTemplate when editing and
                // WorkSheet.CellTemplate.UnitColumn.Template otherwise.
                var selector = string.Empty;
                if (_isEditing)
                {
                    selector = "Edit";
                }
                var rowVM = item as WSFeatureRowVM;
                // The item is added before the row check, so DataList also collects WSFeatureRowVM
                // items that get the empty template.
                DataList.Add(item);
                if (rowVM != null)
                {
                    return Empty;
                }
                else
                {
                    // FindResource searches up the element tree and then the application
                    // resources, and throws if the key is missing. A resource of another type
                    // becomes null through the as cast.
                    template = element.FindResource(string.Format("WorkSheet.CellTemplate.UnitColumn.{0}Template", selector)) as DataTemplate;

                }
            }
            return template;
        }
    }

    /// <summary>
    /// Holds one prebuilt value-cell template per instance, tied to a single column index, and
    /// hands it out for every item that is not a row.
    /// </summary>
    internal class ValueCellTemplateSelector : WorkSheetDataTemplateSelectorBase
    {
        private readonly DataTemplate ValueCellTemplate;

        public ValueCellTemplateSelector(bool isEditing, int workingColumnIndex)
        {
            // Parsing runs once here rather than once per cell, so a different editing mode or
            // column needs a new selector.
            ValueCellTemplate = ParseValueCellDataTemplate(isEditing, workingColumnIndex);
        }

        private static readonly DataTemplate Empty = new DataTemplate();

        /// <summary>
        /// Builds the template by formatting XAML text with the column index and parsing it at run
        /// time. Doubled braces are escapes for string.Format, so only {0} is replaced. For column
        /// 2, the bindings read Cells[2] and Columns[2].WorkingCommand.
        /// </summary>
        private DataTemplate ParseValueCellDataTemplate(bool isEditing, int column)
        {
            string xamlTemplate;
            if (isEditing)
            {
                // In editing mode the cell is a ToggleButton whose DataContext is the row's Cells
                // entry for the column. Its checked state, visibility and command come from that
                // column's WorkingCommand on the DataContext of the nearest WSFeatureNodeControl
                // ancestor. Without such an ancestor, the fallbacks leave it unchecked, collapsed
                // and without a command.
                xamlTemplate = 
                 string.Format(@"<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' 
                                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                                    xmlns:Primitives='clr-namespace:Alsaren.Presentation.Controls.Primitives;assembly=Alsaren.Presentation.Controls'
                                    xmlns:WorkSheetsControls='clr-namespace:vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets;assembly=vCloud.Windows'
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
                // Read-only mode shows the row's WorkingCells entry for the column through the
                // shared value content template, with a padding margin taken from resources.
                xamlTemplate = string.Format(@"<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' 
                                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                                    xmlns:Primitives='clr-namespace:Alsaren.Presentation.Controls.Primitives;assembly=Alsaren.Presentation.Controls'
                                    xmlns:WorkSheetsControls='clr-namespace:vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets;assembly=vCloud.Windows'
                                    xmlns:extensions='http://www.alsaren.com/xaml/Presentation/Extensions'>
                                        <ContentControl Content='{{Binding WorkingCells[{0}]}}' ContentTemplate='{{StaticResource WorkSheet.Cell.Value.ContentTemplate}}' Margin='{{StaticResource WorkSheet.WorkaroundFixedGridViewRowPadding}}'/>
                                </DataTemplate>", column);
            }
            
            // XamlReader.Parse throws on markup it cannot parse, and the as cast gives null if the
            // root element is not a DataTemplate.
            return System.Windows.Markup.XamlReader.Parse(xamlTemplate) as DataTemplate;
        }


        /// <summary>
        /// Same flow as the other selectors, except that items that are not rows get the template
        /// prebuilt in the constructor.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var template = Empty;
            if (container is FrameworkElement)
            { 
                var rowVM = item as WSFeatureRowVM;
                DataList.Add(item);
                if (rowVM != null)
                {
                    return Empty;
                }
                else
                {
                    template = ValueCellTemplate;
                }
            }
            return template;
        }
    }

    /// <summary>
    /// Returns the single GA-column template, looked up by the key
    /// WorkSheet.CellTemplate.GAColumn.Template because the inserted key part is always empty.
    /// </summary>
    internal class GACellTemplateSelector : WorkSheetDataTemplateSelectorBase
    {
        private readonly bool _isEditing;

        public GACellTemplateSelector(bool isEditing)
        {
            _isEditing = isEditing;
        }

        private static readonly DataTemplate Empty = new DataTemplate();

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var template = Empty;
            if (container is FrameworkElement element)
            {
                var rowVM = item as WSFeatureRowVM;
                DataList.Add(item);
                if (rowVM != null)
                {
                    return Empty;
                }
                else
                {
                    var selector = string.Empty;
                    template = element.FindResource(string.Format("WorkSheet.CellTemplate.GAColumn.{0}Template", selector)) as DataTemplate;

                }
            }
            return template;
        }
    }

    /// <summary>
    /// Works like the GA selector, resolving WorkSheet.CellTemplate.EDDColumn.Template for every
    /// item that is not a row.
    /// </summary>
    internal class EDDCellTemplateSelector : WorkSheetDataTemplateSelectorBase
    {
        private readonly bool _isEditing;

        public EDDCellTemplateSelector(bool isEditing)
        {
            _isEditing = isEditing;
        }

        private static readonly DataTemplate Empty = new DataTemplate();

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var template = Empty;
            if (container is FrameworkElement element)
            {
                var rowVM = item as WSFeatureRowVM;
                DataList.Add(item);
                if (rowVM != null)
                {
                    return Empty;
                }
                else
                {
                    var selector = string.Empty;
                    template = element.FindResource(string.Format("WorkSheet.CellTemplate.EDDColumn.{0}Template", selector)) as DataTemplate;

                }
            }
            return template;
        }
    }
}
