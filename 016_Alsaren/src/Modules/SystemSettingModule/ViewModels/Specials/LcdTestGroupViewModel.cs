/*
 * Presents the LCD test patterns of an LcdTestUtility as a selectable list and keeps its selection
 * in step with the utility in both directions. The items are built once, in the constructor, from
 * the utility's name-to-image pairs. Setting SelectedLcdItem writes the item's name to the
 * utility, and the utility's change event maps its selected name back to an item.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class LcdTestGroupViewModel : GroupViewModel
    {
        private readonly LcdTestUtility _lcdTestUtility;
        private LcdTestItemViewModel _selectLcdItem;
        public IReadableList<LcdTestItemViewModel> LcdTestItems { get; private set; }
        public LcdTestItemViewModel SelectedLcdItem
        {
            get { return _selectLcdItem; }
            set
            {
                // Accepts only null or an item in LcdTestItems; anything else is ignored silently.
                // If the utility raises its change event in response, the lookup yields the same
                // item and the equality check ends the round trip.
                if (_selectLcdItem != value && (value == null || LcdTestItems.Contains(value)))
                {
                    _selectLcdItem = value;
                    _lcdTestUtility.SelectedItem = _selectLcdItem == null ? null : _selectLcdItem.Name;
                    RaisePropertyChanged(() => SelectedLcdItem);
                }

            }
        }

        public LcdTestGroupViewModel(string name, LcdTestUtility lcdTestUtility) : base(name)
        {
            if (lcdTestUtility == null)
            {
                throw new ArgumentNullException("lcdTestUtility", "LcdTestUtility is null!");
            }
            _lcdTestUtility = lcdTestUtility;


           var items =new NotificationList<LcdTestItemViewModel>();
           foreach (KeyValuePair<string, string> keyValuePair in _lcdTestUtility.LcdTestItems)
	        {
		       items.Add(new LcdTestItemViewModel(keyValuePair.Key){ImageSource = keyValuePair.Value});
	        }

           LcdTestItems = items;
            // Subscribed for the lifetime of this object; it is never removed here.
            _lcdTestUtility.LcdTestSelectedItemChanged +=OnLcdTestSelectedItemChanged;

        }

        void OnLcdTestSelectedItemChanged(object sender, EventArgs e)
        {
            // An empty or null name clears the selection, and so does a name with no matching
            // item, because FirstOrDefault returns null. Names are compared ordinally.
            SelectedLcdItem = string.IsNullOrEmpty(_lcdTestUtility.SelectedItem)
                ? null :
                LcdTestItems.FirstOrDefault(x => string.Equals(x.Name, _lcdTestUtility.SelectedItem));
        }
    }

    /// <summary>
    /// One test pattern; ImageSource takes the value from the utility's pair for its name.
    /// </summary>
    public class LcdTestItemViewModel : ItemViewModelBase
    {
        public string ImageSource { get; set; }

        public LcdTestItemViewModel(string name) : base(name)
        {
        }
    }
}
