namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal
{
    using System;

    /// <summary>
    /// Scan QR code Args.
    /// </summary>
    public class ScanTerminalQrCodeArgs : EventArgs
    {
        /// <summary>
        /// Gets the terminal name.
        /// </summary>
        public string TerminalName { get; }

        /// <inheritdoc/>
        public ScanTerminalQrCodeArgs(string terminalName)
        {
            // The scanned name is stored as given, with no check for null or empty.
            this.TerminalName = terminalName;
        }
    }
}
