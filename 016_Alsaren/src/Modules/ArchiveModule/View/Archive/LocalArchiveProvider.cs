namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// Represents an archive client for the local.
    /// </summary>
    internal class LocalArchiveProvider : ArchiveProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalArchiveProvider"/> class.
        /// </summary>
        public LocalArchiveProvider()
        {
            // The name is also the key the host uses to disable this panel.
            Name = "Local";
            // Id 0 marks the local provider.
            Id = 0;
        }
    }
}
