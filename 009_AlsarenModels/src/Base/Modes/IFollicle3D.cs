/*
 * Read-only view of a follicle 3D function: its 4D state and its Follicle3DStatus.
 */
namespace Alsaren.Models.Base.Modes
{
	public interface IFollicle3D
	{
		BaseState FourDState { get; }
		Follicle3DStatus Follicle3DStatus { get; }
	}
}
