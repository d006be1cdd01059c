/*
 * Views a block of unmanaged memory as sizeInType bytes through a raw byte pointer; the class's
 * other partial declarations supply element access.
 */
using System;
using System.Diagnostics;

namespace Alsaren.DataManager.Infrastructure
{
    /// <summary>连续内存访问封装
    /// </summary>
    public partial class ByteAccessor
    {
        private readonly bool _loggable;
        unsafe private byte* _rawAddress;
        long _sizeInType;

        unsafe public ByteAccessor(IntPtr address, long sizeInType)
        {
            _rawAddress = (byte*)address.ToPointer();
            _sizeInType = sizeInType;
            // A non-positive length is refused here, since the last valid index, sizeInType - 1,
            // would not exist.
            if (_sizeInType <= 0)
            {
                throw new ArgumentOutOfRangeException("sizeInType", "sizeInType must be greater than 0");
            }
        }

        /// <summary>验证内存大小是否越界。Must be called in release thread.
        /// </summary>
        [Conditional("DEBUG")]
        void AccessTest(IntPtr address)
        {
            byte test;
            try
            {
                // Reading the final byte probes the end of the range; calls to this method are
                // removed unless DEBUG is defined.
                test = this[_sizeInType - 1];
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(String.Format("The specified address with length({0}:{1}) is invalid.", address, _sizeInType), ex);
            }
        }
    }
}
