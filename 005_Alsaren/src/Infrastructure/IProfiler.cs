using System;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// A profiled scope: made on entry, disposed on exit.
    /// </summary>
    public interface IProfiler : IDisposable
    {
    }
}
