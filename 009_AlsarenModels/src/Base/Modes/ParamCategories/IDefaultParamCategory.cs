namespace Alsaren.Models.Base.Modes.ParamCategories
{
    /// <summary>
    /// Marks the category a container falls back to.
    /// </summary>
    public interface IDefaultParamCategory
    {
    }
}
