/*
 * Chooses between linear and easing animation.
 */
namespace Alsaren.Infrastructure.Enums
{
    public enum AnimationTypeEnum
    {
        Linear,
        Easing
    }
}
