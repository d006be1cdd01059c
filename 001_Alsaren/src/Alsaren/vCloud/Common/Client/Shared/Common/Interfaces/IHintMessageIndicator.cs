/*
 * Displays a short hint message string to the user.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface IHintMessageIndicator
    {
        void Show(string message);
    }
}
