/*
 * Searchable address picker: the full list and the checked subset as observable collections, a
 * header and a description of the selection, a confirm command, and settable flags for delete mode
 * and for adding group members.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    public interface IUserSelectViewModel : ISearchViewModel
    {
        /// <summary>
        /// 头部提示，"提取用户"，"选择发送对像"，"选择联系人"，"选择检测记录"等.
        /// </summary>
        string HeaderDescription { get; }

        ICommand ConfirmCommand { get; }

        ObservableCollection<IAddressViewModel> Addresses { get; }

        ObservableCollection<IAddressViewModel> CheckedAddresses { get; }

        string SelectedAddressDescription { get; }

        bool IsDeleteStatus { get; set; }

        bool IsAddGroupMember { get; set; }
    }
}
