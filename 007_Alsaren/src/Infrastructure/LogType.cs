namespace Alsaren.Infrastructure
{
    /// <summary>
    /// Summary description for LogType.
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// Selects which logging path receives entries.
        /// </summary>
        Both,
        DotNet,
        Native,
    };
}
