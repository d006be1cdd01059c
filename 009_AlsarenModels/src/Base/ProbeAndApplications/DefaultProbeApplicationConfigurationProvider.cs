/*
 * Supplies probe application configurations. Get builds and loads one shared instance on its first
 * call and returns that same instance afterward. GetNew builds and loads a separate instance on
 * each call.
 */
namespace Alsaren.Models.Base.ProbeAndApplications
{
    internal class DefaultProbeApplicationConfigurationProvider : IProbeApplicationConfigurationProvider
    {
        private ProbeApplicationConfiguration _probeApplicationConfiguration = null;

        public ProbeApplicationConfiguration Get()
        {
            if (_probeApplicationConfiguration == null)
            {
                _probeApplicationConfiguration = new DefaultProbeApplicationConfiguration();
                _probeApplicationConfiguration.Load();
            }
            return _probeApplicationConfiguration;
        }

        /// <summary>
        /// 建立全新的探头预设设置对象
        /// </summary>
        /// <returns></returns>
        public ProbeApplicationConfiguration GetNew()
        {
            // This instance is not stored in the field, so Get keeps returning its own earlier
            // instance.
            ProbeApplicationConfiguration newObj = new DefaultProbeApplicationConfiguration();
            newObj.Load();
            return newObj;
        }
    }
}
