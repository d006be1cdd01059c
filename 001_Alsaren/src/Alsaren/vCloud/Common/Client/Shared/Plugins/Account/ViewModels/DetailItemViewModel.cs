/*
 * Abstract base for one account detail item. It copies only the item's AccountItemType into Name
 * at construction, and subclasses supply everything else.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    public abstract class DetailItemViewModel : ViewModel
    {
        /// <summary>
        /// 名称类型
        /// </summary>
        public AccountItemType Name { get; }

        protected DetailItemViewModel(AccountDetailItem accountDetailItem)
        {
            Name = accountDetailItem.AccountItemType;
        }
    }
}
