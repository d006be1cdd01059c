/*
 * Marks a category as the factory default; a container skips filter separation while such a
 * category is active.
 */
namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class DefaultParamCategory : ParamCategory, IDefaultParamCategory
    {
        public DefaultParamCategory(ParamCategoryMeta paramCategoryMeta) : base(paramCategoryMeta)
        {
        }
    }
}
