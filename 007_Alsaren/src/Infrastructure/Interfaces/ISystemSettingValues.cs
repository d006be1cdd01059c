/*
 * Looks up a named parameter, either as a string or as an untyped object.
 */
namespace Alsaren.Infrastructure.Interfaces
{
    public interface ISystemSettingValues
    {
        string GetParameterValue(string parameterName);
        object GetParameter(string parameterName);
    }
}
