/*
 * Implemented by objects that own a ParamCategoryContainer and report whether a category update is
 * under way.
 */
using Alsaren.Models.Base.Modes.ParamCategories;

namespace Alsaren.Models.Base.Modes
{
    public interface IParamCategoryContainerHost
    {
        ParamCategoryContainer ParamCategoryContainer { get; }

        bool UpdatingCategory { get; }
    }
}
