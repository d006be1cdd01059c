/*
 * Wraps one fixed ImageSource, set at construction, as a replay image that is not a multimedia
 * stream.
 */
using System;
using System.Windows.Media;

namespace Alsaren.Models.Base
{
    public class StaticReplayImage : IReplayImage, IImageSourceContainer
    {
        public StaticReplayImage(ImageSource imageSource)
        {
            ImageSource = imageSource;
        }

        public ImageSource ImageSource { get; private set; }

        public bool IsMultimediaStream { get { return false; } }

        public bool IsShowMediaControl { get; set; }

        /// <summary>
        /// Nothing in this class raises it.
        /// </summary>
        public event EventHandler ImageSouceChanged;
    }
}
