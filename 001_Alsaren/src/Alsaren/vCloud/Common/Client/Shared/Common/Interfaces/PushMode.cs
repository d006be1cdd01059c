/*
 * Source that a push streams: the screen or a camera.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public enum PushMode
    {
        Screen,
        Camera
    }
}
