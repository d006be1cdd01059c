/*
 * Render service that, on Dispose, casts its auxiliary line layer to CursorLayer and stops its
 * movement.
 */
using System;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Modules.RenderModule;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    public class RdRenderServiceImpl : RenderServiceImpl, IDisposable
    {
        public void Dispose()
        {
            ((CursorLayer)AuxiliaryLineLayer).StopMove();
        }
    }
}
