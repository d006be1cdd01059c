/*
 * Resolves a translation key to a string when XAML loads. If StringFormat is set, the format is
 * translated too, and the translated key fills its first placeholder.
 */
using System; 
using System.Windows.Markup; 
using Alsaren.IUS.Common.Utilities; 

namespace vCloud.Windows.Extensions 
{  
    [MarkupExtensionReturnType(typeof (string))] 
    public class TranslaterExtension : MarkupExtension 
    {  
        /// <summary>
        /// Lets XAML pass Key positionally.
        /// </summary>
        [ConstructorArgument("key")] 
        public string Key { get; set; }
        
        public string StringFormat { get; set; }  
        
        public TranslaterExtension(string key) 
        {  
            Key = key; 
        }  
        public override object ProvideValue(IServiceProvider serviceProvider) 
        {  
            var result = TranslateHelper.Translate(Key); 
            if (!string.IsNullOrEmpty(StringFormat)) 
            {  
                var format = TranslateHelper.Translate(StringFormat);
                // A translated format "{0}:" with result "Name" gives "Name:".
                result = string.Format(format, result); 
            } 
            return result; 
        } 
    } 
}
