using System;
using Alsaren.Models.Base;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Modules.RenderModule;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{
    /// <summary>
    /// Dispose stops the auxiliary line layer moving. It assumes the layer is a CursorLayer, and
    /// the cast throws otherwise.
    /// </summary>
    public class RdRenderServiceImpl : RenderServiceImpl, IDisposable
    {
        public RdRenderServiceImpl() : base(new CrossRegionPointConverter())
        {
        }

        public void Dispose()
        {
            // A replay visual is no live visual: no owner's moving flag to clear.
            ((CursorLayer)AuxiliaryLineLayer).StopMove(null);
        }
    }
}
