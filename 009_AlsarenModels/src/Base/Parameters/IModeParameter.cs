/*
 * Gives a parameter a settable ParameterScopeEnum scope and lets an IValueChangeHandler be
 * attached to handle its value changes.
 */
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
	public interface IModeParameter
	{
		ParameterScopeEnum Scope { get; set; }

		void SetValueChangeHandler(IValueChangeHandler handler);
	}
}
