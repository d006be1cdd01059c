/*
 * Internal counterpart of IParamPriorityValueUpdater that updates from a string without a
 * priority.
 */
namespace Alsaren.Models.Base.ParamMetas
{
	internal interface IValueUpdater
	{
		void UpdateValue(string value);
	}
}
