/*
 * Carries the category whose properties changed, as passed with a container's
 * CategoryPropertiesChanged event.
 */
using System;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class ParamCategoryPropertiesChangedArgs : EventArgs
    {
        public ParamCategory Category { get; private set; }

        public ParamCategoryPropertiesChangedArgs(ParamCategory category)
        {
            Category = category;
        }
    }
}
