/*
 * Translation modes for the Win32 MapVirtualKey call, with values equal to the MAPVK_ constants 0
 * through 4.
 */
namespace Alsaren.Modules.SoftKeyboardModule
{
    internal enum MapVirtualKeyMapTypes : uint
    {
        MAPVK_VK_TO_VSC = 0x00,
        MAPVK_VSC_TO_VK = 0x01,
        MAPVK_VK_TO_CHAR = 0x02,
        MAPVK_VSC_TO_VK_EX = 0x03,
        MAPVK_VK_TO_VSC_EX = 0x04
    }
}
