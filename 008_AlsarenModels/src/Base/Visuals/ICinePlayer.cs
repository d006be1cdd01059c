using System;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// Cine回访播放器的主要接口.
    /// </summary>
    public interface ICinePlayer
    {
        #region Events (1)

        /// <summary>
        /// Occurs when [current frame changed].
        /// </summary>
        event EventHandler CurrentFrameChanged;

        #endregion Events

        #region Properties (7)

        /// <summary>
        /// Gets the type of the current frame.
        /// </summary>
        /// <value>The type of the current frame.</value>
        IFrame CurrentFrame { get; }

        /// <summary>
        /// Gets or sets the customized end frame.
        /// </summary>
        /// <value>The customized end frame.</value>
        IFrame CustomizedEndFrame { get; set; }

        /// <summary>
        /// Gets or sets the customized start frame.
        /// </summary>
        /// <value>The customized start frame.</value>
        IFrame CustomizedStartFrame { get; set; }

        /// <summary>
        /// EndFrame, MaxFrame and StartFrame are read only; the customized frames can be set.
        /// </summary>
        IFrame EndFrame { get; }
        IFrame MaxFrame { get; }
        IFrame StartFrame { get; }
        /// <summary>
        /// Speed as a number; Speed is the level from 1 to 5 that it comes from.
        /// </summary>
        Double SpeedValue { get; }
        
        /// <summary>
        /// Gets or sets the speed. 1 to 5
        /// </summary>
        /// <value>The speed.</value>
        Int32 Speed { get; set; }

        #endregion Properties

        #region Properties (2)

        /// <summary>
        /// Happening frame.
        /// </summary>
        /// <value>The current frame.</value>
        Int32 FrameInterval { get; set; }

        #endregion Properties

        #region Methods (5)

        // Public Methods (5) 

        /// <summary>
        /// Jumps this instance.
        /// </summary>
        void Jump();

        /// <summary>
        /// Pauses this instance.
        /// </summary>
        void Pause();

        /// <summary>
        /// Plays this instance.
        /// </summary>
        void Play();

        /// <summary>
        /// Resets this instance.
        /// </summary>
        void Reset();

        /// <summary>
        /// 更新当前帧的数据.
        /// </summary>
        void UpdateCurrentFrame();

        #endregion Methods
    }
}
