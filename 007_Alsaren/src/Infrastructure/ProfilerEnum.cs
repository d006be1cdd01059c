/*
 * Profiler kinds as flags, with Performance and Memory on separate bits and AuditTrial at zero.
 */
using System;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// Profiler enum.
    /// </summary>
    [Flags]
    public enum ProfilerEnum
    {
        AuditTrial = 0,
        Performance = 1,
        Memory = 2,
    }
}
