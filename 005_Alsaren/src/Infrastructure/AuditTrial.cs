namespace Alsaren.Infrastructure
{
    /// <summary>
    /// The audit trail of user actions: logs the action when it starts and when its scope ends.
    /// ProfilerEnum.AuditTrial is 0, so it is never switched off.
    /// </summary>
    public class AuditTrial : ProfilerBase, IProfiler
    {
        public AuditTrial(string message) : base(message)
        {
            Logger.WriteLineInfo("AuditTrial begin: {0}", Message);
        }

        public AuditTrial(string format, params object[] args) : base(format, args)
        {
            Logger.WriteLineInfo("AuditTrial begin: {0}", Message);
        }

        public void Dispose()
        {
            Logger.WriteLineInfo("AuditTrial end: {0}", Message);
        }
    }
}
