/*
 * Provides the shared ParamCategoryConfiguration through one static provider used by every manager
 * instance. The constructor installs a default provider built from the probe type names only when
 * none is registered yet; a provider registered earlier wins, and a later registration replaces
 * whichever is set.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class ParamCategoryConfigurationManager : IParamCategoryConfigurationManager
    {
        private static IParamCategoryConfigurationProvider _provider;

        public static void RegisterParamCategoryConfiguration(IParamCategoryConfigurationProvider provider)
        {
            _provider = provider;
        }

        #region Implementation of IParamCategoryConfigurationManager

        public ParamCategoryConfiguration GetParamCategoryConfiguration()
        {
            return _provider.Get();
        }

        #endregion

        public ParamCategoryConfigurationManager(IEnumerable<ProbeTypeInfo> probeTypeInfos)
        {
            if (_provider == null)
            {
                var probeInfos = probeTypeInfos.Select(x => x.Name).ToList();
                _provider = new DefaultParamCategoryConfigurationProvider(probeInfos);
            }
        }
    }
}
