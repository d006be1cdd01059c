using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// 通讯录添加联系人ViewModel
    /// </summary>
    internal class AddContactsViewModel : ViewModel
    {
    }
}
