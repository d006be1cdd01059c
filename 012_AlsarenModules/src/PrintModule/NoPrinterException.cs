/*
 * Exception type that only passes its message to the base Exception.
 */
using System;

namespace Alsaren.Modules.PrintModule
{
    public class NoPrinterException : Exception
    {
        public NoPrinterException(string message)
            : base(message)
        {
        }
    }
}
