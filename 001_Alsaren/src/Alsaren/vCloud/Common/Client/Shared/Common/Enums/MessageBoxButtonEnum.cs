/*
 * Button sets a message box offers: single Ok or paired choices.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.Enums
{
    public enum MessageBoxButtonEnum { Ok, YesNo, OkCancel }
}
