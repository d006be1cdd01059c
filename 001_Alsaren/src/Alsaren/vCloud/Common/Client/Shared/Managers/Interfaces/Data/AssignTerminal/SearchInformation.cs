namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal
{
    /// <summary>
    /// Response info.
    /// </summary>
    public class SearchInformation
    {
        /// <summary>
        /// Gets the Status.
        /// </summary>
        public AssignResult Status { get; }

        /// <summary>
        /// Gets the terminal information.
        /// </summary>
        public TerminalInfo Terminal { get; }

        /// <summary>
        /// Gets the organization information.
        /// </summary>
        public OrganizationInfo Organization { get; }

        /// <inheritdoc/>
        public SearchInformation(AssignResult status, TerminalInfo terminal, OrganizationInfo organization)
        {
            // All three values are required parameters, but none is checked for null. A status
            // that signals failure may come with null terminal or organization values.
            this.Status = status;
            this.Terminal = terminal;
            this.Organization = organization;
        }
    }
}
