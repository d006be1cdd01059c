/*
 * View model exposing the current XmlLanguage, starting as en-US. Only code in the same assembly
 * can change it, and a change raises a property-changed notification only when the new value
 * differs from the stored one.
 */
using Alsaren.Infrastructure.ViewModels;
using System.Windows.Markup;

namespace Alsaren.Infrastructure.Utilities
{
    public class LocalizationVM : ViewModel
    {
        private XmlLanguage _xmlLanguage;
        public XmlLanguage XmlLanguage
        {
            get
            {
                return _xmlLanguage;
            }
            internal set
            {
                if (_xmlLanguage != value)
                {
                    _xmlLanguage = value;
                    RaisePropertyChanged(() => XmlLanguage);
                }
            }
        }

        internal LocalizationVM()
        {
            _xmlLanguage = XmlLanguage.GetLanguage("en-US");
        }
    }
}
