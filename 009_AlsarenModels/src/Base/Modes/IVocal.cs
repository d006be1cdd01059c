/*
 * Read-only view of the VOCAL function: its 4D state and its current VocalStatus.
 */
namespace Alsaren.Models.Base.Modes
{
	public interface IVocal
	{
		BaseState FourDState { get; }
		VocalStatus VocalStatus { get; }
	}
}
