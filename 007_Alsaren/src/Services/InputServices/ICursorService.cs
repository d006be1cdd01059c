using System;
using System.Windows;

namespace Alsaren.Services.InputServices
{
    /// <summary>
    /// The trackball cursor shown over the image.
    /// </summary>
    public interface ICursorService
    {
        /// <summary>
        /// Whether the cursor is shown.
        /// </summary>
        bool ShowCursor { get; }

        /// <summary>
        /// Where the cursor's centre is, in screen coordinates.
        /// </summary>
        Point CenterPointOnScreen { get; }

        /// <summary>
        /// Whether touching the screen opens the cursor, as switched at run time.
        /// </summary>
        bool IsRunTimeOpenCursorOnTouch { get; }

        /// <summary>
        /// Switches at run time whether touching the screen opens the cursor.
        /// </summary>
        void RunTimeOpenCursorOnTouch(bool open);

        /// <summary>
        /// Raised when the cursor is shown or hidden.
        /// </summary>
        event EventHandler CursorStateChanged;
    }
}
