/*
 * Scan pattern codes in which 2D is zero and each other pattern has its own bit, from 0x1 to 0x80,
 * so a bitwise mask test cannot detect 2D.
 */
using Alsaren.DataManager.Data;

namespace Alsaren.DataManager.Infrastructure {
    public enum ScanPatternEnum {
        Pattern_2D = 0x0000,
        Pattern_3D = 0x0001,
        Pattern_MultiPlane = 0x0002,
        Pattern_VFU = 0x0004,
        Pattern_SubVolume = 0x0008,
        Pattern_M3D = 0x0010,
        Pattern_M4D = 0x0020,
        Pattern_VFURad = 0x0040,
        Pattern_4D = 0x0080,
    }
}
