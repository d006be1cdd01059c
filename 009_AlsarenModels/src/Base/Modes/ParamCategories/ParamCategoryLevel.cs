/*
 * Levels a parameter category can have; Unknown is listed first, so the default value of this enum
 * is Unknown.
 */
namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public enum ParamCategoryLevel
    {
        Unknown,
        System,
        User,
        UserOnSystem,
        Modified
    }
}
