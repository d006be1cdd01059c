/*
 * Gives the image's screen states, with Infinity taking the value 2 after Full.
 */
namespace Alsaren.Models.Base
{
    public enum FullscreenStatus
    {
        Normal = 0,
        Full = 1,
        Infinity
    }
}
