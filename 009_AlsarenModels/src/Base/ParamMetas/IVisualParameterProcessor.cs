/*
 * Applies one parameter to a visual for a mode; Execute receives the visual, the mode and the
 * parameter together.
 */
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ParamMetas
{
	public interface IVisualParameterProcessor
	{
		void Execute(IVisual visual, IMode mode, ParameterBase param);
	}
}
