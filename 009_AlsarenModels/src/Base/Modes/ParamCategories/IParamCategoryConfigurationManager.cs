namespace Alsaren.Models.Base.Modes.ParamCategories
{
    /// <summary>
    /// Hands out the parameter category containers per probe, application and mode.
    /// </summary>
    public interface IParamCategoryConfigurationManager
    {
    }
}
