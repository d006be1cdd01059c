/*
 * Filters a parameter list passed in, and splits changed parameters against the default category
 * parameters, returning a bool.
 */
using System.Collections.Generic;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
	public interface IParameterFilter
	{
		void Filter(RecordNamedList<ParameterBase> parameterList);
		bool Seperate(IList<ParameterBase> changedParameters, IList<ParameterBase> defaultCategoryParams);
	}
}
