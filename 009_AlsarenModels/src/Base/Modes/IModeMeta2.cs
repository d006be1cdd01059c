/*
 * Adds a parameter name lookup keyed by a free-form scope string instead of a ParameterScopeEnum.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Modes
{
	public interface IModeMeta2
	{
		IReadableList<RecordParams> GetParameterNames(string additionalParameterScope);
	}
}
