namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal
{
    /// <summary>
    /// Response info.
    /// </summary>
    public class ReturnInformation
    {
        /// <summary>
        /// Gets the Status.
        /// </summary>
        public AssignResult Status { get; }

        /// <summary>
        /// Gets terminal id.
        /// </summary>
        public string TerminalId { get; }

        /// <summary>
        /// Gets organization id.
        /// </summary>
        public string OrganizationId { get; }

        /// <summary>
        /// Gets the token of terminal avatar.
        /// </summary>
        public string FileToken { get; }

        /// <inheritdoc/>
        public ReturnInformation(AssignResult status, string terminalId = "", string organizationId = "", string fileToken = "")
        {
            // Omitted ids and token default to an empty string, not null. This mirrors
            // AddTerminalResultInfo, so callers should test for emptiness rather than for null.
            this.Status = status;
            this.TerminalId = terminalId;
            this.OrganizationId = organizationId;
            this.FileToken = fileToken;
        }
    }
}
