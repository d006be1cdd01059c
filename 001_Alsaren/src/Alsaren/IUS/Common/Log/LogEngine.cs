/*
 * Base for log sinks: subclasses implement Write, and Dispose does nothing unless overridden.
 */
using System;

namespace Alsaren.IUS.Common.Log
{
    public abstract class LogEngine : IDisposable
    {
        public abstract void Write(LogLevel level, string msg);

        public virtual void Dispose()
        {
        }
    }
}
