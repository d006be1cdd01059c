using System;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Models.Base.ScanGuide
{
    /// <summary>
    /// Defines an interface for scan guide services.
    /// </summary>
    public interface ICardiacGuideService
    {
        /// <summary>
        /// Gets or sets the scan guide material.
        /// </summary>
        /// <value>
        /// The scan guide material.
        /// </value>
        ScanGuideMaterial ScanGuideMaterial { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is NGS system ready.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is NGS system ready; otherwise, <c>false</c>.
        /// </value>
        bool IsNgsReady { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is the service stopped.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is stopped; otherwise, <c>false</c>.
        /// </value>
        bool IsStopped { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is started.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is started; otherwise, <c>false</c>.
        /// </value>
        bool IsStarted { get; set; }

        /// <summary>
        /// Gets a value indicating whether the camera is supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the camera is supported; otherwise, <c>false</c>.
        /// </value>
        bool IsSupportCamera { get; }

        /// <summary>
        /// Gets or sets the image area rect.
        /// </summary>
        /// <value>
        /// The image area rect.
        /// </value>
        IntRect ImageAreaRect { get; set; }

        /// <summary>
        /// Starts the guide.
        /// </summary>
        void StartGuide();

        /// <summary>
        /// Starts the NGS system.
        /// </summary>
        void StartNgs();

        /// <summary>
        /// Stops this instance.
        /// </summary>
        void Stop();

        /// <summary>
        /// Sets the default audio.
        /// </summary>
        /// <param name="audioType">Type of the audio.</param>
        void SetDefaultAudio(AudioType audioType);

        /// <summary>
        /// Occurs when the NGS system started.
        /// </summary>
        event EventHandler<ScanGuideMaterial> NgsStarted;

        /// <summary>
        /// Occurs when the scan failed.
        /// </summary>
        event EventHandler ScanFailed;

        /// <summary>
        /// Occurs when NGS scanning image or audio changed.
        /// </summary>
        event EventHandler<ScanGuideMaterial> NgsGuideMediaChanged;

        /// <summary>
        /// Occurs when image flags changed.
        /// </summary>
        event EventHandler<ImageFlag> NgsImageFlagChanged;

        /// <summary>
        /// Occurs when NGS goal achieved.
        /// </summary>
        event EventHandler NgsGoalAchieved;

        /// <summary>
        /// Occurs when want to switch to CFPW mode.
        /// </summary>
        event EventHandler SwitchCFPWMode;

        /// <summary>
        /// Occurs when recording finished.
        /// </summary>
        event EventHandler RecordingFinished;

        /// <summary>
        /// Occurs when recording started.
        /// </summary>
        event EventHandler RecordingStart;

        /// <summary>
        /// Carries the new detection state as a string.
        /// </summary>
        event EventHandler<string> DetectedStateChanged;

        /// <summary>
        /// Updates the image rect.
        /// </summary>
        /// <param name="imageRect">The image rect.</param>
        void UpdateImageRect(IntRect imageRect);
    }

    /// <summary>
    /// The values are 2, 4 and 8, one bit each, with no zero member, so a default DetectTps matches
    /// no name.
    /// </summary>
    public enum DetectTps
    {
        Low = 2,
        Middle = 4,
        High = 8
    }

    /// <summary>
    /// None is the zero value, so an unset audio type means no audio.
    /// </summary>
    public enum AudioType
    {
        None,
        Male,
        Female
    }
}
