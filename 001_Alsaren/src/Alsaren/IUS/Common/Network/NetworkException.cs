/*
 * Turns low-level socket failures into a small family of typed network exceptions. Convert looks
 * for an IOException whose inner exception is a SocketException and picks a subclass by its
 * SocketErrorCode. Each subclass carries an empty message and identifies itself through Name
 * instead. Anything that does not match is handed back unchanged, so callers can rethrow the
 * result either way.
 */
using System;
using System.Net.Sockets;

namespace Alsaren.IUS.Common.Network
{
    public abstract class NetworkException : Exception
    {
        public string Name { get; protected set; }

        protected NetworkException(string message = ""):base(message)
        {
        }

        /// <summary>
        /// Only an IOException that wraps a SocketException is recognised; a bare SocketException,
        /// or an IOException with any other inner exception, leaves socketException null and falls
        /// through to return ex. For example, an IOException around a SocketException with
        /// ConnectionReset becomes a ConnectionAbortException. The replacement is built without an
        /// inner exception, so the socket error code is not carried along.
        /// </summary>
        public static Exception Convert(Exception ex)
        {
            SocketException socketException = (ex as System.IO.IOException)?.InnerException as SocketException;

            if (socketException != null)
            {
                if (socketException.SocketErrorCode == SocketError.NetworkReset ||
                    socketException.SocketErrorCode == SocketError.ConnectionAborted ||
                    socketException.SocketErrorCode == SocketError.ConnectionReset)
                {
                    return new ConnectionAbortException();
                }

                if (socketException.SocketErrorCode == SocketError.NotConnected ||
                    socketException.SocketErrorCode == SocketError.Shutdown)
                {
                    return new NotConnectedException();
                }

                if (socketException.SocketErrorCode == SocketError.ConnectionRefused ||
                    socketException.SocketErrorCode == SocketError.HostDown ||
                    socketException.SocketErrorCode == SocketError.HostUnreachable)
                {
                    return new CanNotConnectException();
                }

                if (socketException.SocketErrorCode == SocketError.TimedOut)
                {
                    return new ConnectionTmeoutException();
                }
            }

            // Error codes outside the four groups above, for example AccessDenied, also arrive
            // here and return the original exception.
            return ex;
        }
    }

    public class ConnectionAbortException : NetworkException
    {
        public ConnectionAbortException() : base("")
        {
            Name = "ConnectionAbort";
        }
    }

    public class NotConnectedException : NetworkException
    {
        public NotConnectedException() : base("")
        {
            Name = "NotConnected";
        }
    }

    public class CanNotConnectException : NetworkException
    {
        public CanNotConnectException() : base("")
        {
            Name = "CanNotConnect";
        }
    }

    public class ConnectionTmeoutException : NetworkException
    {
        public ConnectionTmeoutException() : base("")
        {
            Name = "ConnectionTmeout";
        }
    }

    public class ErrorDataException : NetworkException
    {
        public ErrorDataException(string message = "") : base("")
        {
            Name = "ErrorData";
        }
    }
}
