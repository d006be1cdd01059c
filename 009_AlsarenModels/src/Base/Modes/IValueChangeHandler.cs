/*
 * Callback pair for parameter edits: ValueChanging returns a bool for the parameter, and
 * ValueChanged receives the same parameter.
 */
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Modes
{
	public interface IValueChangeHandler
	{
		bool ValueChanging(ParameterBase parameter);
		void ValueChanged(ParameterBase parameter);
	}
}
