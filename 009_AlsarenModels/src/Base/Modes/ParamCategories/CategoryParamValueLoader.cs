/*
 * Holds one process-wide delegate that supplies the default value tokens for a category under a
 * given mode; ParamCategoryContainer calls it for each of its categories when a mode is
 * associated.
 */
using System;
using System.Collections.Generic;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class CategoryParamValueLoader
    {
        private static Func<IMode, ParamCategory, IEnumerable<DefaultValueToken>> _loadMethod;
        /// <summary>
        /// Each registration replaces the previous one.
        /// </summary>
        public static void RegisterLoadMethod(Func<IMode, ParamCategory, IEnumerable<DefaultValueToken>> loadMethod)
        {
            _loadMethod = loadMethod;
        }
       
        public static IEnumerable<DefaultValueToken> LoadCategoryParamValues(IMode mode, ParamCategory category)
        {
            if (_loadMethod != null)
            {
                return _loadMethod.Invoke(mode,category);
            }

            // With no delegate registered the result is an empty list, so each category ends up
            // with no default values.
            return new List<DefaultValueToken>();
        }
    }
}
