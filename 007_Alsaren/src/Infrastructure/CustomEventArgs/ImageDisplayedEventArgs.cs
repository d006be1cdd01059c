using System;

namespace Alsaren.Infrastructure.CustomEventArgs
{
    /// <summary>
    /// The event parameter that indicates the frozen picture has been displayed.
    /// </summary>
    public class ImageDisplayedEventArgs : EventArgs
    {
        /// <summary>
        /// The flag is fixed at construction; handlers cannot change it afterwards because the
        /// setter is private.
        /// </summary>
        public ImageDisplayedEventArgs(bool isFakeImage)
        {
            IsFakeImage = isFakeImage;
        }

        /// <summary>
        /// Gets a bool value indicating whether the frozen picture is fake.
        /// </summary>
        public bool IsFakeImage { get; private set; }
    }
}
