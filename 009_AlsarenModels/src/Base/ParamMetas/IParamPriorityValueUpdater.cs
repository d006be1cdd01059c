/*
 * Updates a value given as a string, together with the ParameterMetaPriority that the value
 * applies at.
 */
namespace Alsaren.Models.Base.ParamMetas
{
    public interface IParamPriorityValueUpdater
    {
        void UpdateValue(ParameterMetaPriority priority, string value);
    }
}
