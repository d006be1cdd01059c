/*
 * How a modal page ended; Idle is zero and the default.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    public enum ModalPageResult
    {
        Idle,
        Close,
        Login,
        Submit,
    }
}
