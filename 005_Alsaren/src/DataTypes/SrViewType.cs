/*
 * View type codes with explicit values 0 to 8, passed as an int in CalcParams.viewType.
 */
namespace Alsaren.DataTypes;

/// <summary>
/// 说明：切面类型.
/// </summary>
public enum SrViewType
{
    AP2 = 0,
    AP3 = 1,
    AP4 = 2,
    SAXA = 3,
    SAXM = 4,
    SAXB = 5,
    PLAX = 6,
    LA = 7,
    RV = 8,
}
