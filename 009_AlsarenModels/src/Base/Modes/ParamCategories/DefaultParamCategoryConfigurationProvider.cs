/*
 * Builds one ParamCategoryConfiguration from the probe names at construction and hands back that
 * same instance on every Get, so all callers share its containers; loading them is left to a
 * caller through LoadContainers.
 */
using System.Collections.Generic;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class DefaultParamCategoryConfigurationProvider : IParamCategoryConfigurationProvider
    {
        private readonly ParamCategoryConfiguration _paramCategoryConfiguration;


        #region Implementation of IParamCategoryConfigurationProvider

        public ParamCategoryConfiguration Get()
        {
            return _paramCategoryConfiguration;
        }

        #endregion

        public DefaultParamCategoryConfigurationProvider(IEnumerable<string> probes)
        {
            _paramCategoryConfiguration = new ParamCategoryConfiguration(probes);
        }
    }
}
