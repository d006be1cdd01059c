/*
 * Converts bound text to Visibility for WPF bindings and is usable directly in XAML as a markup
 * extension. Null or empty text gives Visible and anything else gives Collapsed. A "Reverse"
 * parameter swaps both results. ProvideValue returns one shared static instance created in the
 * static constructor.
 */
using System; 
using System.Globalization; 
using System.Windows; 
using System.Windows.Data; 
using System.Windows.Markup;  

namespace vCloud.Windows.Extensions 
{  
    [MarkupExtensionReturnType(typeof(IValueConverter))] 
    public class TextEmptyToVisibilityConvertExtension : MarkupExtension, IValueConverter 
    {  
        public static TextEmptyToVisibilityConvertExtension Converter { get; private set; }  
        
        static TextEmptyToVisibilityConvertExtension() 
        {  
            Converter = new TextEmptyToVisibilityConvertExtension(); 
        }  
        
        public override object ProvideValue(IServiceProvider serviceProvider) 
        {  
            // Recreates the shared instance only if it is null.
            return Converter ?? (Converter = new TextEmptyToVisibilityConvertExtension());
        }  
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) 
        {
            // Exact, case-sensitive match on the parameter's string form.
            bool reverse = parameter != null && parameter.ToString() == "Reverse";
            // A non-string value casts to null and counts as empty, so a bound int shows Visible
            // without Reverse.
            if (string.IsNullOrEmpty(value as string))
            {
                return reverse ? Visibility.Collapsed : Visibility.Visible;
            }
            return reverse ? Visibility.Visible : Visibility.Collapsed;
        }  
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) 
        {  
            throw new NotImplementedException(); 
        } 
    } 
}
