namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal
{
    /// <summary>
    /// Response info.
    /// </summary>
    public class CheckTerminalResultInfo
    {
        /// <summary>
        /// Gets the Status.
        /// </summary>
        public CheckResult Status { get; }

        /// <summary>
        /// Gets the terminal information.
        /// </summary>
        public TerminalInfo Terminal { get; }

        /// <summary>
        /// Gets the organization information.
        /// </summary>
        public OrganizationInfo Organization { get; }

        /// <inheritdoc/>
        public CheckTerminalResultInfo(CheckResult status)
        {
            // This overload sets only the status, so Terminal and Organization stay null. Readers
            // must check for null whenever the status-only constructor was used.
            this.Status = status;
        }

        /// <inheritdoc/>
        public CheckTerminalResultInfo(CheckResult status, TerminalInfo terminal, OrganizationInfo organization)
            : this(status)
        {
            // The status is set first through the chained constructor, and then the details are
            // added. Null terminal or organization values are kept as given.
            this.Terminal = terminal;
            this.Organization = organization;
        }
    }
}
