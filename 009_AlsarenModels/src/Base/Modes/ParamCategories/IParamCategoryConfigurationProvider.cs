/*
 * A single accessor, Get, that returns the ParamCategoryConfiguration.
 */
namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public interface IParamCategoryConfigurationProvider
    {
        ParamCategoryConfiguration Get();
    }
}
