using System;

using Alsaren.DataTypes;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Common interface for pinned bitmap-type images
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public interface IPinnedImage
    {
        /// <summary>
        /// top-left point in ultrasoundtop-left coordinates after render
        /// </summary>
        DPoint RenderTopLeft { get; }

        /// <summary>
        /// Raise if FrameRate Changed
        /// </summary>
        event EventHandler UpdateRateChanged;

        /// <summary>
        /// update frequency in 1 seconds
        /// </summary>
        double FrameRate { get; }
    }
}
