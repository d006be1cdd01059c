/*
 * Describes a parameter category by id, description, preferred flag and level, with a new instance
 * starting at System level. Clone is virtual and copies these four properties into a new
 * ParamCategoryMeta.
 */
#region using

using Alsaren.Infrastructure;

#endregion

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class ParamCategoryMeta
    {
        public string Id { get; set; }
        public string Description { get; set; }

        public bool IsPreferred { get; set; }

        public ParamCategoryLevel Level { get; set; }

        public ParamCategoryMeta()
        {
            Level = ParamCategoryLevel.System;
        }

        public override string ToString()
        {
            // Description is printed under the label Name, with the level in parentheses first.
            return string.Format("({0})Id:{1} - Name:{2}", Level, Id, Description);
        }

        public virtual ParamCategoryMeta Clone()
        {
            return new ParamCategoryMeta
            {
                Id = Id,
                Description = Description,
                IsPreferred = IsPreferred,
                Level = Level
            };
        }
    }
}
