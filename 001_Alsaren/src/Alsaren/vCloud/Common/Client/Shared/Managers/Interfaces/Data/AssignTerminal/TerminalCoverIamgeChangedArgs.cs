namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Event argument.
    /// </summary>
    public class TerminalCoverIamgeChangedArgs : EventArgs
    {
        /// <summary>
        /// Gets Items
        /// </summary>
        public IEnumerable<TerminalCoverImageItem> Items { get; }

        /// <summary>
        /// Gets the terminal's id.
        /// </summary>
        public string TerminalId { get; }

        /// <inheritdoc/>
        public TerminalCoverIamgeChangedArgs(IEnumerable<TerminalCoverImageItem> items, string terminalId)
        {
            // The sequence is stored as given and not copied. If the caller passes a lazy or
            // changeable sequence, each time Items is enumerated it can yield different results.
            this.Items = items;
            this.TerminalId = terminalId;
        }
    }
}
