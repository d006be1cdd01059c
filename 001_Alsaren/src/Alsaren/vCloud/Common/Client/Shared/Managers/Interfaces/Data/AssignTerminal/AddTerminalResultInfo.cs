namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal
{
    /// <summary>
    /// Response info.
    /// </summary>
    public class AddTerminalResultInfo
    {
        /// <summary>
        /// Gets the result of add terminal.
        /// </summary>
        public AssignResult Status { get; }

        /// <summary>
        /// Gets terminal id.
        /// </summary>
        public string TerminalId { get; }

        /// <summary>
        /// Gets Organization id.
        /// </summary>
        public string OrganizationId { get; }

        /// <summary>
        /// Gets the token of terminal avatar.
        /// </summary>
        public string FileToken { get; }

        /// <inheritdoc/>
        public AddTerminalResultInfo(AssignResult status, string terminalId = "", string organizationId = "", string fileToken = "")
        {
            // The ids and token default to an empty string rather than null. A result built only
            // from a status, for example after a failure, therefore has empty strings in these
            // fields, never null.
            this.Status = status;
            this.TerminalId = terminalId;
            this.OrganizationId = organizationId;
            this.FileToken = fileToken;
        }
    }
}
