using System;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// CINE的访问者基础接口.
    /// </summary>
    public interface ICineVisitor
    {
        /// <summary>
        /// Jumps this instance.
        /// </summary>
        void Jump();

        /// <summary>
        /// Gets the end time.
        /// </summary>
        /// <value>The end time.</value>
        double EndTime { get; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        Int32 Index { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ICineVisitor"/> is single.
        /// </summary>
        /// <value><c>true</c> if single; otherwise, <c>false</c>.</value>
        Boolean Single { get;} 

        /// <summary>
        /// Time of the current frame.
        /// </summary>
        double Timestamp { get; }

        /// <summary>
        /// Frame rate that the visitor plays at.
        /// </summary>
        double FrameRate { get; }
    }
    
}
