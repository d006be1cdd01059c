/*
 * Steps through a list of display strings by index and mirrors the selected string in
 * DisplayValue. UpdateValues replaces the list without touching the index. UpdateValue shows the
 * text it is given rather than looking it up.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels;
using System;

namespace Alsaren.Infrastructure.ViewModels.RedefineViewModels
{
    public class UpDownViewModel : NamedViewModelBase
    {
        public IReadableList<string> Values { get; private set; }

        private String _displayValue;
        public String DisplayValue { get { return _displayValue; }
            set {
                if (!string.Equals(_displayValue, value))
                {
                    _displayValue = value;
                    RaisePropertyChanged(() => DisplayValue);
                }
            }
        }

        public UpDownViewModel(string name):base(name)
        {
        }

        /// <summary>
        /// update display values 
        /// </summary>
        /// <param name="displayValues">the display string</param>
        public override void UpdateValues(params string[] displayValues)
        {
            // update display values in base class
            base.UpdateValues(displayValues);
            // Values use to display in combox / upDown.
            Values = new NotificationList<string>(displayValues);
            RaisePropertyChanged(() => Values);
        }

        public override void UpdateValue(string displayValue, int index)
        {
            base.UpdateValue(displayValue, index); 
            DisplayValue = displayValue;
        }


        #region overrides of RedefinedViewModelBase

        /// <summary>
        /// This runs only while no Adapter is attached. With no list, the text is cleared and the
        /// index is not stored, and indexes below -1 or past the end are ignored. Example with
        /// values {"Low","High"}: 1 shows High, -1 stores -1 and clears the text, and 2 changes
        /// nothing.
        /// </summary>
        protected override void OnIndexChanging(int index)
        {
            if (Values == null)
            {
                DisplayValue = string.Empty;
                return;
            }
            if (index < -1 || index >= Values.Count)
               return;

           base.OnIndexChanging(index); 

           if (index == -1)
           {
               DisplayValue = string.Empty;
               return;
           }

            DisplayValue = Values[index];

        }
        #endregion
    }

}
