/*
 * Combines the tissue time-motion and special-mode contracts and adds a bool check for whether
 * strain rate is done.
 */
namespace Alsaren.Models.Base.Modes
{
    public interface IStrainRateTimeMotion : ITissueTimeMotion, ISpecialMode
    {
        bool IsStrainRateDone();
    }
}
