namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal
{
    /// <summary>
    /// Terminal cover image.
    /// </summary>
    public class TerminalCoverImageItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TerminalCoverImageItem"/> class.
        /// </summary>
        /// <param name="imageType">image type.</param>
        /// <param name="imageData">image data.</param>
        public TerminalCoverImageItem(CoverIamgeType imageType, byte[] imageData)
        {
            // The byte array is kept by reference, not copied. Both properties stay settable after
            // construction, so the type or data can be swapped while the item is shared.
            this.IamgeType = imageType;
            this.ImageData = imageData;
        }

        /// <summary>
        /// Gets or sets the type of image.
        /// </summary>
        public CoverIamgeType IamgeType { get; set; }

        /// <summary>
        /// Gets or sets the data of image.
        /// </summary>
        public byte[] ImageData { get; set; }
    }
}
