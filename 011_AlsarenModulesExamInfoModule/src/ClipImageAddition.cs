namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// Saved only when image saved in none standard MultiImageDisplayFormat.
    /// </summary>
    public class ClipImageAddition
    {
        /// <summary>
        /// Prevents a default instance of the <see cref="ClipImageAddition"/> class from being created.
        /// </summary>
        protected ClipImageAddition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClipImageAddition"/> class.
        /// </summary>
        /// <param name="clipImage">The clip image.</param>
        /// <param name="fileName">Name of the file.</param>
        public ClipImageAddition(ClipImage clipImage, string fileName)
        {
            // Links both ways: the clip's addition is replaced with this one, and the image id is
            // copied from the clip, which must not be null.
            ClipImage = clipImage;
            ClipImage.ClipImageAddition = this;
            this.ImageId = ClipImage.ImageId;
            this.FileName = fileName;
        }

        /// <summary>
        /// Gets or sets the image id.
        /// </summary>
        /// <value>
        /// The image id.
        /// </value>
        public string ImageId { get; set; }

        /// <summary>
        /// Gets or sets the clip image.
        /// </summary>
        /// <value>
        /// The clip image.
        /// </value>
        public ClipImage ClipImage { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; set; }

        /// <summary>
        /// Clones the specified clip image.
        /// </summary>
        /// <param name="clipImage">The clip image.</param>
        /// <returns></returns>
        public ClipImageAddition Clone(ClipImage clipImage)
        {
            // Uses the protected constructor, so the given clip's ClipImageAddition is not set
            // here; the caller assigns it.
            return new ClipImageAddition
            {
                ClipImage = clipImage,
                FileName = this.FileName,
                ImageId = this.ImageId
            };
        }
    }
}
