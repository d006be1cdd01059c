using Alsaren.Models.Base;
using Alsaren.Modules.ProbApplicationModule;

namespace Alsaren.Modules.SimpleUIModule.View.V2
{
    /// <summary>
    /// Written from its caller (SimpleUiHelper): the probe and application choice of the simple
    /// UI, the window "SimpleProbeAppForm".
    /// </summary>
    public class SimpleUIProbeServiceImpl : ProbeServiceImpl
    {
        public SimpleUIProbeServiceImpl(IProbeManager probeManager)
            : base(probeManager)
        {
        }

        protected override string WindowKey
        {
            get { return "SimpleProbeAppForm"; }
        }
    }
}
