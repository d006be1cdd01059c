/*
 * Measurement classes from Other = 0 up to CRL = 7. The codes differ from VFetusMeasureType: for
 * example, HC is 3 here and 4 there.
 */
namespace Alsaren.DataTypes;

public enum ClassType
{
    Other = 0,
    AC,
    FLHL,
    HC,
    CN,
    XN,
    NT,
    CRL,
}
