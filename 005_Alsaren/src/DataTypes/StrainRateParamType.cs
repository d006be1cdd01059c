/*
 * Strain, strain-rate, velocity, displacement and volume parameter kinds, numbered implicitly from
 * 0, so inserting a member shifts every later value.
 */
using System.ComponentModel;

namespace Alsaren.DataTypes;

public enum StrainRateParamType
{
    StrainC,
    StrainL,
    StrainR,
    StrainRateC,
    StrainRateL,
    StrainRateR,
    /// <summary>
    /// Volume is the only member carrying a Description attribute.
    /// </summary>
    [Description("Measure.Volume")]
    Volume,
    VelocityR,
    VelocityT,
    DisplacementR,
    DisplacementT,
    VolumeDifferential,
    RVFWSL,
    RVFWSRL,
    LASL,
    LASRL,
    Biomechanics,
}
