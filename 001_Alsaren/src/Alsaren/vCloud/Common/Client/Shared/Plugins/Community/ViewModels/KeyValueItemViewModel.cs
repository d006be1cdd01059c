/*
 * Holds one label-value pair for display: the key is translated on every read and gets a trailing
 * colon, while setting the value raises a change notification each time, even when it is
 * unchanged.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class KeyValueItemViewModel : ViewModel
    {
        private string _value;
        private readonly string _key;

        public KeyValueItemViewModel(string key, string value)
        {
            _key = key;
            Value = value;
        }

        public string Key => string.Format("{0}:", TranslateHelper.Translate(_key));


        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
    }

}
