/*
 * Read-only flags that tell whether the function is in its pre stage or running.
 */
namespace Alsaren.Models.Base.Modes
{
	public interface IPSWE
	{
		bool IsPre { get; }
		bool IsRunning { get; }
	}
}
