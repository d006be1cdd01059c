/*
 * Keeps a list of per-account disk assignments as a configuration parameter with change tracking.
 * IsChanged is true when an entry's Disk was assigned a new value, when the count differs from the
 * baseline recorded by ChangeParameterValue, or after ChangeParameterValue has run. Replacing the
 * whole list raises ValueChanged. Adding or removing entries through the helper methods does not.
 * GetValue looks up the disk assigned to an account.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

using Alsaren.IUS.Common.ConfigModel.Parameters;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter
{
    public class EnumStorageDiskParametrer : IParameter
    {
        private List<StorageDiskInfo> _storageDisks;

        private int _initializeCount;

        private bool _isChanged;

        public event EventHandler ValueChanged;

        private void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public string Name { get; set; }

        public string Section { get; set; }

        [DataMember]
        public List<StorageDiskInfo> StorageDiskInfos
        {
            get => _storageDisks;
            set
            {
                // List equality here is reference equality. Assigning a different list with the
                // same contents still raises ValueChanged, while assigning the same list again
                // does nothing.
                if (Equals(_storageDisks, value))
                {
                    return;
                }

                _storageDisks = value;
                OnValueChanged();
            }
        }

        public bool IsChanged => StorageDiskInfos.Any(m => m.IsChanged) ||
            StorageDiskInfos.Count != _initializeCount ||
            _isChanged;

        public EnumStorageDiskParametrer()
        {
            // This goes through the setter. No handler can be attached yet, so the
            // null-conditional invoke does nothing.
            StorageDiskInfos = new List<StorageDiskInfo>();
        }

        public void ChangeInitialValue() { }

        public void ChangeParameterValue(object value)
        {
            // Returns early for null or any other type; otherwise parameter is bound to the cast
            // value.
            if (!((value as EnumStorageDiskParametrer) is EnumStorageDiskParametrer parameter))
            {
                return;
            }

            // Shallow copy: the entries are shared with the source. Assigning through the property
            // raises ValueChanged.
            StorageDiskInfos = new List<StorageDiskInfo>(parameter.StorageDiskInfos);
            _initializeCount = StorageDiskInfos.Count;

            _isChanged = true;
        }

        public void AddStorageDiskParameter(StorageDiskInfo parameter)
        {
            // Changes the list in place, so ValueChanged is not raised, but IsChanged still sees
            // the count differ from the baseline.
            StorageDiskInfos.Add(parameter);
        }

        public void RemoveStorageDiskParameter(StorageDiskInfo parameter)
        {
            StorageDiskInfos.Remove(parameter);
        }

        public string GetValue(string accountId)
        {
            // Returns the Disk of the first entry for this account, or null when there is none.
            // Later duplicates for the same account are ignored.
            return StorageDiskInfos.FirstOrDefault(d => d.AccountId == accountId)?.Disk;
        }
    }

    /// <summary>
    /// Only Disk is tracked. Its setter sets IsChanged when the value differs, and changes to
    /// AccountId are not recorded.
    /// </summary>
    public class StorageDiskInfo
    {
        [IgnoreDataMember]
        public bool IsChanged { get; private set; }

        [DataMember]
        public string AccountId { get; set; }

        private string _disk;
        [DataMember]
        public string Disk
        {
            get { return _disk; }
            set { if (_disk != value) { _disk = value; IsChanged = true; } }
        }
    }
}
