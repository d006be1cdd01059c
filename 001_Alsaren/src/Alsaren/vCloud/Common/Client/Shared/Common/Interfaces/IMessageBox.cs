/*
 * Message box shown blocking through Show or awaited through ShowAsync, both returning
 * MessageBoxResult.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using System.Threading.Tasks;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface IMessageBox
    {
        MessageBoxResult Show();

        Task<MessageBoxResult> ShowAsync();
    }
}
