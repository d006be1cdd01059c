/*
 * Contract with one call that switches automatic freezing on or off.
 */
namespace Alsaren.Services.SystemServices
{
    public interface IPowerSaving
    {
        void AutoFreeze(bool on);
    }
}
