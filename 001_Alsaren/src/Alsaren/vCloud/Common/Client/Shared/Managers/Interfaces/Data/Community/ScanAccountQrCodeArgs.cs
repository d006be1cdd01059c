namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// Scan QR code Args.
    /// </summary>
    public class ScanAccountQrCodeArgs
    {
        /// <summary>
        /// Gets the Account id.
        /// </summary>
        public string AccountId { get; }

        /// <summary>
        /// Gets the Account name.
        /// </summary>
        public string AccountName { get; }

        /// <inheritdoc/>
        public ScanAccountQrCodeArgs(string accountId, string accountName)
        {
            // The id and name are stored as scanned, with nothing checked. Callers must validate
            // an empty or missing account id before acting on it, since this type never rejects
            // one.
            this.AccountId = accountId;
            this.AccountName = accountName;
        }
    }
}
