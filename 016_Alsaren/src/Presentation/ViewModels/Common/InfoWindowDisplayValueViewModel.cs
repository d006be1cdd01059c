/*
 * Holds a description, value and unit as display text for an info window. The constructor sets
 * each one once through private setters, which raise a change notification only when the text
 * differs from what is stored.
 */
using System.ComponentModel;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.Common.ViewModels;

namespace Alsaren.Presentation.ViewModels.Common
{
    public class InfoWindowDisplayValueViewModel : NotificationObject,IInfoWindowParameterViewModel
    {
        string _Unit;
        public string Unit
        {
            get { return _Unit; }
            private set
            {
                // Strings are compared by value, so setting the same text again raises no
                // notification.
                if (_Unit != value)
                {
                    _Unit = value;
                    RaisePropertyChanged(() => Unit);
                }
            }
        }
        string _Value;
        public string Value
        {
            get { return _Value; }
            private set
            {
                if (_Value != value)
                {
                    _Value = value;
                    RaisePropertyChanged(() => Value);
                }
            }
        }
        string _Description;
        public string Description
        {
            get { return _Description; }
            private set
            {
                if (_Description != value)
                {
                    _Description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        /// <summary>
        /// A null argument leaves its field at the default null and raises nothing, because the
        /// setter's inequality check finds no change.
        /// </summary>
        public InfoWindowDisplayValueViewModel(string description, string value, string unit)
        {
            Unit = unit;
            Value = value;
            Description = description;
        }
    }
}
