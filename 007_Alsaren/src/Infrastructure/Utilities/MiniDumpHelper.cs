using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// Utility class to help efficiently create small dump object
    /// </summary>
    public class MiniDumpHelper
    {
        /// <summary>
        /// Option passed to the dump generation.  The option refers to what type of 
        /// dump will be generated
        /// </summary>
        [Flags]
        //refer to MINIDUMP_TYPE in MSDN
        public enum Option : uint
        {
            /// <summary>
            /// Values map bit for bit to MINIDUMP_TYPE and are passed through as uint, so they must
            /// not be renumbered.
            /// </summary>
            Normal = 0x00000000,
            WithDataSegs = 0x00000001,
            WithFullMemory = 0x00000002,
            WithHandleData = 0x00000004,
            FilterMemory = 0x00000008,
            ScanMemory = 0x00000010,
            WithUnloadedModules = 0x00000020,
            WithIndirectlyReferencedMemory = 0x00000040,
            FilterModulePaths = 0x00000080,
            WithProcessThreadData = 0x00000100,
            WithPrivateReadWriteMemory = 0x00000200,
            WithoutOptionalData = 0x00000400,
            WithFullMemoryInfo = 0x00000800,
            WithThreadInfo = 0x00001000,
            WithCodeSegs = 0x00002000,
            WithoutAuxiliaryState = 0x00004000,
            WithFullAuxiliaryState = 0x00008000,
            WithPrivateWriteCopyMemory = 0x00010000,
            IgnoreInaccessibleMemory = 0x00020000,
            ValidTypeFlags = 0x0003ffff,
        }

        /// <summary>
        /// Describe whether or not the ex value will be passed to the dump generation. The ex value will
        /// be passed if there is an Exception, otherwise the value will be NULL.
        /// </summary>
        // mimic bool 
        public enum ExceptionInfo
        {
            None = 0,
            Present = 1,
        }

        /// <summary>
        /// Layout must match the native structure field by field; Pack 4 is needed for the 32-bit
        /// layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        //refer to MINIDUMP_EXCEPTION_INFORMATION in MSDN
        public struct MiniDumpExceptionInformation
        {
            public uint ThreadId;
            public IntPtr ExceptionPointers; //this must be IntPtr and must be set with Marshal.GetExceptionPointers()
            [MarshalAs(UnmanagedType.Bool)]
            public bool ClientPointers; //must be set to false
        }

        const string DbgHelpName = "dbghelp.dll";

        /// <summary>
        /// Generates a dump object.  The param fileHandle should be a safe file handle to an on disk file.  No stream
        /// objects such as storage are currently supported
        /// </summary>
        [DllImport(DbgHelpName, CharSet=CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall, SetLastError=true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, SafeHandle hFile, uint dumpType,
            ref MiniDumpExceptionInformation expParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <summary>
        /// Overload that passes a null exception parameter, used when no exception pointers are
        /// available.
        /// </summary>
        [DllImport(DbgHelpName, CharSet=CharSet.Unicode, ExactSpelling = true,
            CallingConvention=CallingConvention.StdCall, SetLastError=true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, SafeHandle hFile, uint dumpType, 
            IntPtr expParam, IntPtr userStreamParam, IntPtr callbackParam);

        [DllImport("kernel32.dll", ExactSpelling=true)]
        private static extern uint GetCurrentThreadId();

        /// <summary>
        /// Write an exception to a file handle, writing memory pages from the current process
        /// </summary>
        public static bool Write(SafeHandle fileHandle, Option options, ExceptionInfo exceptionInfo)
        {
            Process current = Process.GetCurrentProcess();
            IntPtr currentHandle = current.Handle;
            uint id = (uint)current.Id;
            MiniDumpExceptionInformation exceptionInformation = new MiniDumpExceptionInformation();

            exceptionInformation.ThreadId = GetCurrentThreadId();
            exceptionInformation.ClientPointers = false;
            exceptionInformation.ExceptionPointers = IntPtr.Zero;

            if (exceptionInfo == ExceptionInfo.Present)
            {
                // Only non-zero while an exception is being handled, for example inside a catch or
                // filter. Otherwise it stays zero and the dump has no exception stream.
                exceptionInformation.ExceptionPointers = Marshal.GetExceptionPointers();
            }
            bool result = false;
            // A zero pointer inside the struct is not accepted, so the null-pointer overload is
            // used instead.
            if (exceptionInformation.ExceptionPointers == IntPtr.Zero)
            {
                result = MiniDumpWriteDump(currentHandle, id, fileHandle,
                    (uint)options, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
            else
            {
                result = MiniDumpWriteDump(currentHandle, id, fileHandle,
                    (uint)options, ref exceptionInformation, IntPtr.Zero, IntPtr.Zero);
            }
            return result;
        }

        /// <summary>
        /// Generate a dump without any exception information
        /// </summary>
        public static bool Write(SafeHandle fileHandle, Option dumpType)
        {
            return Write(fileHandle, dumpType, ExceptionInfo.None);
        }
    }
}
