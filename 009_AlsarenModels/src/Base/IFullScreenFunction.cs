using System;

namespace Alsaren.Models.Base
{
    public interface IFullScreenFunction
    {
        /// <summary>
        /// Raised when Status changes.
        /// </summary>
        event EventHandler FullScreenChanged;

        event EventHandler IsEnabledChanged;

        FullscreenStatus Status { get; }

        bool IsEnabled { get; }

        /// <summary>
        /// Has an effect only when IsEnabled holds.
        /// </summary>
        void SetFullScreen(bool open);

        /// <summary>
        /// The touch panel's and the extended output's switch: true while the image is shown full screen.
        /// </summary>
        bool FullScreen { get; set; }
    }
}
