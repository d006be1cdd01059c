/*
 * Wireless form of a network interface view model. It requires a WirelessInterfaceInfo and places
 * a WirelessChoicesViewModel at the front of Parameters. The list is filled from the networks
 * known at construction. While the view model is active, it follows the info's events to add and
 * remove entries and to track the current network.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Services.SystemServices.ManagedNetwork;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    public class WirelessInterfaceViewModel : NetworkInterfaceViewModel
    {
        public const string ParameterKeyWirelessNetwork = "WirelessNetwork";
 
        private WirelessChoicesViewModel _wirelessChoices;
        private readonly WirelessInterfaceInfo _wirelessInterfaceInfo;

        public WirelessInterfaceViewModel(NetworkInterfaceInfo networkInterfaceInfo)
            : base(networkInterfaceInfo)
        {
            // The as-cast yields null for any non-wireless info, which is rejected with
            // ArgumentNullException.
            _wirelessInterfaceInfo = (Info as WirelessInterfaceInfo);
            if (_wirelessInterfaceInfo == null)
               throw new ArgumentNullException("_wirelessInfo");
             _wirelessChoices = new WirelessChoicesViewModel(ParameterKeyWirelessNetwork, _wirelessInterfaceInfo);

            // Inserted at index 0 so the network list is the first parameter, ahead of those added
            // by the base class.
            Parameters.Insert(0,_wirelessChoices);
            // Builds a change event from the full current network list, so the initial fill takes
            // the same path as later changes.
            WirelessNetworkCollectionChanged(null, new CollectionChangedArgs<WirelessNetwork>(null, _wirelessInterfaceInfo.WirelessNetworks.ToList()));
        }

        protected override void OnIsActiveChanged()
        {
           // Events are followed only while active and are unsubscribed on deactivation, so
           // changes made while inactive are not mirrored.
           if (IsActive)
           {
               _wirelessInterfaceInfo.WirelessNetworkCollectionChanged += WirelessNetworkCollectionChanged;
               _wirelessInterfaceInfo.CurrentWirelessNetworkChanged += CurrentWirelessNetworkChanged;
               // Called directly on activation to sync the current network without waiting for the
               // next event.
               CurrentWirelessNetworkChanged(null, null);
           }
           else
           {
               _wirelessInterfaceInfo.WirelessNetworkCollectionChanged -= WirelessNetworkCollectionChanged;
               _wirelessInterfaceInfo.CurrentWirelessNetworkChanged -= CurrentWirelessNetworkChanged;
           }
            base.OnIsActiveChanged();
        }

        void CurrentWirelessNetworkChanged(object sender, EventArgs eventArgs)
        {
            // When the interface reports no current network, CurrentNetwork keeps its previous
            // value.
            if (_wirelessInterfaceInfo.CurrentWirelessNetwork != null)
            {
                 
                // Matches the network's SSID against entry names; yields null when no listed entry
                // has that name.
                _wirelessChoices.CurrentNetwork = _wirelessChoices.Networks.FirstOrDefault(
                    x => x.Name == _wirelessInterfaceInfo.CurrentWirelessNetwork.SSID);
                  // Fills the selection only when nothing is selected; the property setter then
                  // calls ChangeToSelectedNetwork on that entry.
                  if (_wirelessChoices.SelectedNetwork == null)
                  {
                      _wirelessChoices.SelectedNetwork = _wirelessChoices.CurrentNetwork;
                  }
            }
        }

        void WirelessNetworkCollectionChanged(object sender, CollectionChangedArgs<WirelessNetwork> collectionChangedArgs)
        {
            // Removals run before additions, so a network removed and re-added under the same name
            // in one event ends up as a fresh entry.
            if (collectionChangedArgs.RemovedItems != null)
            {
                foreach (WirelessNetwork removedItem in collectionChangedArgs.RemovedItems)
                {
                    _wirelessChoices.RemoveNetwork(removedItem);
                }
            }
            if (collectionChangedArgs.AddedItems != null)
            {
                foreach (WirelessNetwork addedItem in collectionChangedArgs.AddedItems)
                {
                    _wirelessChoices.InsertNetwork(addedItem);
                }
            }
        }
    }
}
