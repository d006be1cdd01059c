/*
 * Replay image backed by a media file: the file name becomes a relative-or-absolute Uri, and
 * Start, Pause and Stop only raise the matching events for whatever player subscribes. Equality
 * and hash code follow ImageSource, so two instances for the same file compare equal.
 */
using System;

namespace Alsaren.Models.Base
{
    public class MultimediaReplayImage : IReplayImage, Alsaren.Mode.Interfaces.IUriContainer
    {
        public Uri ImageSource { get; private set; }
        public bool IsMultimediaStream { get { return true; } }
        public bool IsShowMediaControl { get; set; }
        /// <summary>
        /// Getter-only, so the auto-start choice is fixed at construction.
        /// </summary>
        public bool IsAutoStart { get; }

        public event EventHandler StartMedia;
        public event EventHandler StopMedia;
        public event EventHandler PauseMedia;

        public MultimediaReplayImage(string fileName, bool isAutoStart = true)
        {
            // RelativeOrAbsolute accepts both plain relative file names and full URIs; a null
            // fileName makes the Uri constructor throw.
            ImageSource = new Uri(fileName, UriKind.RelativeOrAbsolute);
            IsAutoStart = isAutoStart;
        }

        protected bool Equals(MultimediaReplayImage other)
        {
            return Equals(ImageSource, other.ImageSource);
        }

        public override bool Equals(object obj)
        {
            var multimediaReplayImage = obj as MultimediaReplayImage;
            if (multimediaReplayImage == null) return false;
            // ImageSource is set only in the constructor and is never null, so calling Equals on
            // it directly cannot throw.
            return ImageSource.Equals(multimediaReplayImage.ImageSource);
        }

        public override int GetHashCode()
        {
            return ImageSource != null ? ImageSource.GetHashCode() : 0;
        }

        public void Start()
        {
            // With no subscribers the null-conditional call does nothing.
            StartMedia?.Invoke(this, EventArgs.Empty);
        }

        public void Pause()
        {
            PauseMedia?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            StopMedia?.Invoke(this, EventArgs.Empty);
        }
    }
}
