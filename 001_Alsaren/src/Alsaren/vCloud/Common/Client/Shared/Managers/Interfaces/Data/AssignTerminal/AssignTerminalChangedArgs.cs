namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal
{
    /// <summary>
    /// The data of AssignTerminalChangedArgs event.
    /// </summary>
    public class AssignTerminalChangedArgs
    {
        /// <summary>
        /// Gets the terminal information.
        /// </summary>
        public TerminalInfo TerminalInfo { get; }

        /// <summary>
        /// Gets the organization information.
        /// </summary>
        public OrganizationInfo OrganizationInfo { get; }

        /// <summary>
        /// Gets a value indicating whether it be added or not.
        /// </summary>
        public bool IsAdd { get; }

        /// <inheritdoc/>
        public AssignTerminalChangedArgs(bool isAdd, TerminalInfo terminalInfo, OrganizationInfo organizationInfo)
        {
            // IsAdd tells whether the terminal was added to the organization, not removed from it.
            // The terminal and organization objects are kept as passed in, and null values are not
            // rejected.
            this.IsAdd = isAdd;
            this.TerminalInfo = terminalInfo;
            this.OrganizationInfo = organizationInfo;
        }
    }
}
