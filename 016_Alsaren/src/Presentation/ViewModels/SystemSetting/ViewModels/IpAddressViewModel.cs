/*
 * Edits an IPv4 address as four nullable octet cells and keeps the inherited string Value in step
 * with them. Setting a cell clamps it while IsActive is true, then Merge rebuilds the dotted Value
 * string. Going the other way, UpdateValue parses a display string into the four cells, and each
 * of those cell setters merges again. An instance named Subnetmask is handled differently: its
 * first octet is not held to the 1..223 range, and focusing its first cell while Value is empty
 * raises SetDefaultSubnetMask.
 */
using System;
using System.Net;
using System.Windows.Input;
using Alsaren.Infrastructure.Commands;
using Alsaren.Modules.SystemSettingModule.ViewModels;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels
{
    public class IpAddressViewModel : SingleStringViewModel
    {
        /// <summary>
        /// Backing fields for the four octets; null means a blank cell, which Merge turns into an
        /// empty piece between the dots rather than 0.
        /// </summary>
        private uint? _netSegmentA;
        private uint? _netSegmentB;
        private uint? _netSegmentC;
        private uint? _netSegmentD;
        /// <summary>
        /// Gates clamping in ValidateAddressCell: while false, any number, even above 255, is
        /// stored as given.
        /// </summary>
        private bool _isActive;

        public bool IsActive
        {
            get { return (_isActive); }
            set
            {
                if(_isActive != value)
                {
                    _isActive = value;
                    OnIsActiveChanged();
                    RaisePropertyChanged(() => IsActive);
                }
            }
        }

        public ICommand FirstOctetGotFocusCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// A public delegate field rather than an event; OnFirstOctetGotFocusExecuted copies it to
        /// a local before the null check and invokes it with a null sender.
        /// </summary>
        public EventHandler SetDefaultSubnetMask;

        public uint? NetSegmentA
        {
            get { return _netSegmentA; }
            set
            {
                // The raw value is compared before clamping, so typing 300 over a stored 255 still
                // passes this check, stores 255 again and raises PropertyChanged, which pushes the
                // clamped number back to the bound control.
                if (_netSegmentA != value)
                {
                    // Only the first octet passes firstOctet = true, which gives it the 1..223
                    // range unless Name is Subnetmask.
                    _netSegmentA = ValidateAddressCell(value, true);
                    // Merge runs on every cell change, so Value always reflects the four current
                    // cells.
                    Merge();
                    RaisePropertyChanged(() => NetSegmentA);
                }
            }
        }

        public uint? NetSegmentB
        {
            get { return _netSegmentB; }
            set
            {
                if (_netSegmentB != value)
                {
                    _netSegmentB = ValidateAddressCell(value);
                    Merge();
                    RaisePropertyChanged(() => NetSegmentB);
                }
            }
        }

        public uint? NetSegmentC
        {
            get { return _netSegmentC; }
            set
            {
                if (_netSegmentC != value)
                {
                    _netSegmentC = ValidateAddressCell(value);
                    Merge();
                    RaisePropertyChanged(() => NetSegmentC);
                }
            }
        }

        public uint? NetSegmentD
        {
            get { return _netSegmentD; }
            set
            {
                if (_netSegmentD != value)
                {
                    _netSegmentD = ValidateAddressCell(value);
                    Merge();
                    RaisePropertyChanged(() => NetSegmentD);
                }
            }
        }

        public IpAddressViewModel(string name, int maxLength = 15)
            : base(name, maxLength)
        {
            FirstOctetGotFocusCommand = new Command("FirstOctetGotFocus", OnFirstOctetGotFocusExecuted, null);
        }

        public override void UpdateValue(string displayValue, int index)
        {
            // The index argument is ignored; the whole display string is parsed again.
            ParseAddressSegment(displayValue);
        }

        /// <summary>
        /// Parse the ip adress to four segment addresscell.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        private void ParseAddressSegment(string ipAddress)
        {
            // A null or empty string blanks all four cells, and since every setter merges, Value
            // ends up empty.
            if (string.IsNullOrEmpty(ipAddress))
            {
                NetSegmentA = null;
                NetSegmentB = null;
                NetSegmentC = null;
                NetSegmentD = null;
            }
            else
            {
                IPAddress ofIpAddress = null;
                if (IPAddress.TryParse(ipAddress, out ofIpAddress))
                {
                    byte[] bytes = ofIpAddress.GetAddressBytes();
                    NetSegmentA = bytes[0];
                    NetSegmentB = bytes[1];
                    NetSegmentC = bytes[2];
                    NetSegmentD = bytes[3];
                }
            }
        }

        /// <summary>
        /// Connect all segment to a ip address.
        /// </summary>
        private void Merge()
        {
            var segmentA = !_netSegmentA.HasValue ? string.Empty : _netSegmentA.ToString();
            var segmentB = !_netSegmentB.HasValue ? string.Empty : _netSegmentB.ToString();
            var segmentC = !_netSegmentC.HasValue ? string.Empty : _netSegmentC.ToString();
            var segmentD = !_netSegmentD.HasValue ? string.Empty : _netSegmentD.ToString();
            // Value becomes empty only when all four cells are null; any other mix keeps the three
            // dots, e.g. A=192, B=null, C=168, D=1 gives "192..168.1".
            if (string.IsNullOrEmpty(segmentA)
                && string.IsNullOrEmpty(segmentB)
                && string.IsNullOrEmpty(segmentC)
                && string.IsNullOrEmpty(segmentD))
            {
                Value = string.Empty;
            }
            else
            {
                Value = string.Format("{0}.{1}.{2}.{3}", segmentA, segmentB, segmentC, segmentD);
            }
        }

        /// <summary>
        /// Validates the address cell.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="firstOctet">if set to <c>true</c> [first octet].</param>
        /// <returns></returns>
        private uint? ValidateAddressCell(uint? value, bool firstOctet = false)
        {
            // Blank cells and every value set while inactive skip clamping and are returned
            // unchanged.
            if (!IsActive || !value.HasValue)
            {
                return value;
            }

            uint max = 255;
            uint min = 1;
            uint? validValue=0;
            uint? oldVal = value;
            // The first octet of any address not named Subnetmask is held to 1..223; a subnet
            // mask's first octet and all later octets use 0..255.
            if (Name != "Subnetmask" && firstOctet)
            {
                // 1 for low limit of the number and 223 for high limit of the number.
                 validValue= ValidAddressCell(out max, out min, oldVal, true);
            }
            else
            {
                // 0 for low limit of the segment and 255 for high limit of the segment.
                 validValue= ValidAddressCell(out max, out min, oldVal, false);
            }
            // Both returns yield the clamped number, because validValue equals value whenever no
            // limit was hit.
            if (validValue != oldVal)
            {
                return validValue;
            }

            return value;
        }

        private void OnFirstOctetGotFocusExecuted(object para)
        {
            // Only the Subnetmask instance raises the handler, and only while its Value is still
            // empty.
            if (Name == "Subnetmask" && string.IsNullOrEmpty(Value))
            {
                var eventHandler = SetDefaultSubnetMask;
                if (eventHandler != null)
                    eventHandler.Invoke(null, new EventArgs());
            }
        }

        /// <summary>
        /// Validates the address cell.
        /// </summary>
        /// <param name="max">The max.</param>
        /// <param name="min">The min.</param>
        /// <param name="octet">The octet.</param>
        /// <param name="firstOctet">if set to <c>true</c> [first octet].</param>
        /// <returns></returns>
        private uint? ValidAddressCell(out uint max, out uint min, uint? octet, bool firstOctet = false)
        {
            uint? obj = octet;
            // The limits are written to the out parameters as well as used for the clamp below.
            max = 255;
            min = 0;
            if (firstOctet)
            {
                max = 223;
                min = 1;
            }
            if (!octet.HasValue)
            {
                return octet;
            }
            // Worked cases: for a first octet, 0 becomes 1, 250 becomes 223 and 100 stays 100; for
            // other octets, 300 becomes 255 and 0 stays 0.
            if ((octet <= min) && (octet.HasValue))
            {
                obj = min;
            }
            if ((octet >= max) && (octet.HasValue))
            {
                obj = max;
            }
            return obj;
        }

        /// <summary>
        /// Call When IsActive Value Changed
        /// </summary>
        private void OnIsActiveChanged()
        {
        }
    }
}
