/*
 * A template selector picks between two DataTemplates, set from XAML, by reflecting over the item.
 * It reads the value of the item's first public property whose declared type is System.Type.
 * TextBlock selects TextBoxTemplate, TextBox selects InputTextBoxTemplate, and anything else
 * selects a blank template.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule
{
       

    public class PisaItemTemplateSelector : DataTemplateSelector
    {
            public DataTemplate TextBoxTemplate { get; set; }
            public DataTemplate InputTextBoxTemplate { get; set; }
            static readonly DataTemplate Empty = new DataTemplate();

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var type = item.GetType();

                Type editorType = null;

                var configInfo = type.GetProperties();

                // Only the first Type-typed property found is read; its value may be null, which
                // matches neither case.
                foreach (var info in configInfo)
                {
                    if (info.PropertyType == typeof(Type))
                    {
                        editorType = (Type) info.GetValue(item, null);
                        break;
                    }
                }

                if (editorType == typeof (TextBlock))
                {
                    // A TextBlock editor type maps to TextBoxTemplate and a TextBox to
                    // InputTextBoxTemplate, so the names are swapped relative to the controls.
                    return TextBoxTemplate;
                }
                if (editorType == typeof (TextBox))
                {
                    return InputTextBoxTemplate;
                }
                return Empty;
            }
        
    }
}
