/*
 * Fetal measurement types with explicit codes 0 to 12, the same numbering listed for classID in
 * OBOutParameters.
 */
namespace Alsaren.DataTypes;

public enum VFetusMeasureType
{
    Other = 0,

    AC = 1,

    FL = 2,

    HL = 3,

    HC = 4,

    BPD = 5,

    OFD = 6,

    LVW = 7,

    PFC = 8,

    TCD = 9,

    NT = 10,

    NF = 11,

    CRL = 12,
}
