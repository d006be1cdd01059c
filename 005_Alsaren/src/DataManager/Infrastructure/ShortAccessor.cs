/*
 * Views unmanaged memory as sizeInType shorts through a raw pointer; the length is counted in
 * shorts, not bytes.
 */
using System;
using System.Diagnostics;

namespace Alsaren.DataManager.Infrastructure
{
    public partial class ShortAccessor
    {
        private readonly bool _loggable;
        unsafe private short* _rawAddress;
        long _sizeInType;

        unsafe public ShortAccessor(IntPtr address, long sizeInType)
        {
            _rawAddress = (short*)address.ToPointer();
            _sizeInType = sizeInType;
        }

        [Conditional("DEBUG")]
        void AccessTest(IntPtr address)
        {
            short test;
            try
            {
                // This debug-only probe reads the final element to check the end of the range, and
                // any exception is rethrown with the address and length.
                test = this[_sizeInType - 1];
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(String.Format("The specified address with length({0}:{1}) is invalid.", address, _sizeInType), ex);
            }
        }
    }
}
