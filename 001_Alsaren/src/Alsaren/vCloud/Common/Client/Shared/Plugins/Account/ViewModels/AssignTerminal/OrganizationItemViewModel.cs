/*
 * Holds one organization name for a selectable list entry and raises change notification only when
 * the name actually changes; a selection command and event are declared alongside it.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    internal class OrganizationItemViewModel : ViewModel
    {
        public event EventHandler OnSelected;
        private string _organizationName;
    
        public string OrganizationName
        {
            get { return _organizationName; }
            set
            {
                // Equal strings, including two nulls, return early so bindings get no redundant
                // notification.
                if (_organizationName == value)
                {
                    return;
                }

                _organizationName = value;
                OnPropertyChanged("OrganizationName");
            }
        }

        public RelayCommand SelectCommand { get; }

        public OrganizationItemViewModel()
        {
            
        }
    }
}
