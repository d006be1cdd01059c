namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// Enumerates several kinds of fame.
    /// </summary>	
    public enum FrameType
    {
        /// <summary>
        /// Movie's first frame.
        /// </summary>
        StartFrame,

        /// <summary>
        /// Movie's last frame.
        /// </summary>
        EndFrame,

        /// <summary>
        /// Customized frame’s first frame.
        /// </summary>
        CustomizedStartFrame,

        /// <summary>
        /// Customized frame’s last frame.
        /// </summary>
        CustomizedEndFrame,

        /// <summary>
        /// Happening frame.
        /// </summary>
        CurrentFrame,

        /// <summary>
        /// Maximum production allowed frame.
        /// </summary>
        MaxFrame
    }
}
