/*
 * Views unmanaged memory as sizeInType ints through a raw pointer; the length is counted in ints,
 * not bytes.
 */
using System;
using System.Diagnostics;

namespace Alsaren.DataManager.Infrastructure
{
    public partial class IntAccessor
    {
        unsafe private int* _rawAddress;

        long _sizeInType;
        private readonly bool _loggable;
        unsafe public IntAccessor(IntPtr address, long sizeInType)
        {
            _rawAddress = (int*)address.ToPointer();
            _sizeInType = sizeInType;
        }

        [Conditional("DEBUG")]
        void AccessTest(IntPtr address)
        {
            int test;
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
