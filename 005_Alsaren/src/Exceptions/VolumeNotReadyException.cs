/*
 * Exception type carrying no extra data; both constructors just forward to Exception.
 */
using System;

namespace Alsaren.Exceptions
{
    public class VolumeNotReadyException : Exception
    {
        public VolumeNotReadyException()
            : base()
        {

        }

        public VolumeNotReadyException(string message)
            : base(message)
        {

        }
    }
}
