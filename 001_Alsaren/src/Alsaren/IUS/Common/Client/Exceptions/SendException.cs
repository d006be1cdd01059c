using System;

namespace Alsaren.IUS.Common.Client.Exceptions
{
    /// <summary>
    /// A request that could not be sent or answered; the network failure is the inner exception.
    /// </summary>
    public class SendException : Exception
    {
        public SendException(Exception innerException)
            : base($"Send failed: {innerException.Message}", innerException)
        {
        }
    }
}
