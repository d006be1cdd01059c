/*
 * Exposes start and commit calls, an EWF switch that takes a bool, and a read-only AllowQuickStart
 * flag.
 */
namespace Alsaren.Infrastructure.UtilityService
{
    public interface IHormManager
    {
       void StartHormIf();
       void SetEWF(bool isenablehorm);
       void CommitLiveIF();
       void CommitanddisalbeIF();
       bool AllowQuickStart { get; }
    }
}
