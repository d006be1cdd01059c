/*
 * Async message box that yields a MessageBoxResult; the button set defaults to Ok and both custom
 * button texts default to empty.
 */
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface IDialogHelper
    {
        Task<MessageBoxResult> AlterMessage(string message, string title, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, string negativeText = "", string positiveText = "");
    }
}
