/*
 * Four scale bar kinds, Tissue, MTissue, Velocity and Time, with implicit values 0 to 3.
 */
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    public enum ScaleBarTypeEnum
    {
        Tissue,
        MTissue,
        Velocity,
        Time
    }
}
