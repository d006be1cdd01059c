/*
 * Holds a detail row's text: the constructor reads the item's value as a string, and Value raises
 * a change notification only when a different string is assigned.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    /// <summary>
    /// A text row of the account details (name, gender, hospital, ...).
    /// </summary>
    public class TextItemViewModel : DetailItemViewModel
    {
        private string _value;

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged(() => Value);
                }
            }
        }

        public TextItemViewModel(AccountDetailItem accountDetailItem) : base(accountDetailItem)
        {
            // Assigned to the field, not the property, so building the row raises no change
            // notification.
            _value = accountDetailItem.GetValue<string>();
        }
    }
}
