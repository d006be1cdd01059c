/*
 * Declares two enums: vFetusState with explicit values 0 through 4, and VFetusStatus with three
 * members numbered implicitly from 0.
 */
namespace Alsaren.DataTypes
{
    public enum vFetusState
    {
        Initialize = 0,
        Start = 1,
        InferRealtime = 2,
        InferSingle = 3,
        Stop = 4,
    }
    public enum VFetusStatus
    {
        None,
        VFetusOn,
        VFetusMeasureOn
    }
}
