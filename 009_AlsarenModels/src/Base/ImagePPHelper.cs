/*
 * Turns an unmanaged ANSI string into a managed one and frees its COM task memory.
 */
using System.Runtime.InteropServices;

namespace Alsaren.Models.Base
{
    public class ImagePPHelper
    {
        public static string PtrToString(System.IntPtr ptr)
        {
            string ret = Marshal.PtrToStringAnsi(ptr);
            Marshal.FreeCoTaskMem(ptr);
            return ret;
        }
    }
}
