namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// A frame in the cine player, marked with its FrameType.
    /// </summary>
    public interface IFrame
    {
        #region Properties (3)

        /// <summary>
        /// Gets the type of the frame.
        /// </summary>
        /// <value>The type of the frame.</value>
        FrameType FrameType { get; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        int Index { get; }

        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        double Timestamp { get; }

        #endregion Properties

        #region Methods (1)
        /// <summary>
        /// Update reads the frame again and Clone gives a separate copy.
        /// </summary>
        void Update();
        IFrame Clone();
        #endregion Methods
    }
}
