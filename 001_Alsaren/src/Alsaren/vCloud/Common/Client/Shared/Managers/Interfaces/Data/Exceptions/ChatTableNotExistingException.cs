/*
 * Exception type with no message or extra data, built only through its parameterless constructor.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Exceptions
{
    public class ChatTableNotExistingException : Exception
    {
        public ChatTableNotExistingException() : base() { }
    }
}
