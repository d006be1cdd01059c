/*
 * Views unmanaged memory as sizeInType ushorts through a raw pointer, counting the length in
 * elements, not bytes, with element access supplied by the class's other partial declarations.
 */
using System;
using System.Diagnostics;

namespace Alsaren.DataManager.Infrastructure
{
    /// <summary>连续内存访问封装
    /// Encapsulation of memory access for ushort.
    /// </summary>
    public partial class UShortAccessor
    {
        private readonly bool _loggable;
        unsafe private ushort* _rawAddress;

        long _sizeInType;

        unsafe public UShortAccessor(IntPtr address, long sizeInType)
        {
            _rawAddress = (ushort*)address.ToPointer();
            _sizeInType = sizeInType;
        }

        /// <summary>验证内存大小是否越界。Must be called in release thread.
        /// </summary>
        [Conditional("DEBUG")]
        void AccessTest(IntPtr address)
        {
            ushort test;
            try
            {
                // This probe, which runs only when DEBUG is defined, reads the final element to
                // check the end of the range, and any exception is rethrown with the address and
                // length.
                test = this[_sizeInType - 1];
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(String.Format("The specified address with length({0}:{1}) is invalid.", address, _sizeInType), ex);
            }
        }
    }
}
