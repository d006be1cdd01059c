/*
 * Shows a message box with a title, text and button set, returning a MessageBoxResultExtend.
 */
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Interfaces
{
    public interface ISimpleMessage
    {
        MessageBoxResultExtend ShowMessageBox(string title, string info, MessageBoxButtonEnum buttonType);
    }
}
