/*
 * Named 4D tissue function with settable panel and trackball flags, a render ROI function and the
 * active pre-3D ROI function.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.FourDMode;

namespace Alsaren.Models.Base.Functions
{
    public interface ITissue4DFunction:IFunction,INamedObject<string>
    {
        bool Show3DPanel { get; set; }
        bool EnableTrackballOperation { get; set; }

        IRenderRoiFunction RenderRoiFunction { get; }

        IPre3DRoiFunction GetActivePre3DRoiFunction();
    }
}
