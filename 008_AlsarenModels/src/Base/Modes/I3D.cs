/*
 * Mode capability exposing an Auto3DCine flag and a parameterless ICineVisitor factory.
 */
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Modes
{
	public interface I3D
	{
		bool Auto3DCine { get; }
        ICineVisitor CreateCineVisitor();
	}
}
