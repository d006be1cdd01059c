/*
 * Event arguments that carry a batch of changed account fields, each tagged with its
 * AccountItemType and held as an untyped value that readers pull out with the type they ask for.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class AccountDetailUpdatedArgs : EventArgs
    {
        public AccountDetailUpdatedArgs(IEnumerable<AccountDetailItem> items)
        {
            Items = items;
        }

        public IEnumerable<AccountDetailItem> Items { get; }
    }

    public class AccountDetailItem
    {
        private readonly object _value;

        public AccountDetailItem(AccountItemType accountItemType, object value)
        {
            _value = value;
            AccountItemType = accountItemType;
        }

        public AccountItemType AccountItemType { get; }

        /// <summary>
        /// Returns the stored value when it is a T, otherwise default(T). A null value, or asking
        /// for string when an int was stored, gives default rather than an exception.
        /// </summary>
        public T GetValue<T>()
        {
            if (this._value is T)
            {
                return (T)this._value; 
            }
            return default(T);
        }
    }
}
