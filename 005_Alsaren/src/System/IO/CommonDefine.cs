namespace System.IO
{
    /// <summary>
    /// Shared constants of the IO layer.
    /// </summary>
    internal static class CommonDefine
    {
        /// <summary>
        /// The search pattern that matches every name.
        /// </summary>
        public const string ASTERISK = "*";
    }
}
