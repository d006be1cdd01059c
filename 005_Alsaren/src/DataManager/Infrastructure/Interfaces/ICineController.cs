using System;
using Alsaren.DataManager.Data;
using Alsaren.Infrastructure.CustomEventArgs;

namespace Alsaren.DataManager.Infrastructure.Interfaces;

/// <summary>
/// Interface for the CineController class.
/// </summary>
public interface ICineController
{
    /// <summary>
    /// Gets or sets the current time that is being displayed.
    /// </summary>
    double CurrentTime { get; set; }

    /// <summary>
    /// Gets the start time of the recording.
    /// </summary>
    double StartTime { get; }

    /// <summary>
    /// Gets the end time of the recording.
    /// </summary>
    double EndTime { get; }

    /// <summary>
    /// Gets maxFrameTime.
    /// </summary>
    double MaxTime { get; }

    /// <summary>
    /// Gets or sets the start time of the cine playback.
    /// </summary>
    double CineStartTime { get; set; }

    /// <summary>
    /// Gets or sets the end time of the cine playback.
    /// </summary>
    double CineEndTime { get; set; }

    /// <summary>
    /// Gets or sets the frame to display.
    /// </summary>
    int CurrentFrame { get; set; }

    /// <summary>
    /// Gets the start frame of the CML.
    /// </summary>
    int StartFrame { get; }

    /// <summary>
    /// Gets the end frame of the CML.
    /// </summary>
    int EndFrame { get; }

    /// <summary>
    /// Gets or sets the start frame of the cine playback.
    /// </summary>
    int CineStartFrame { get; set; }

    /// <summary>
    /// Gets or sets the end frame of the cine playback.
    /// </summary>
    int CineEndFrame { get; set; }

    /// <summary>
    /// Gets or sets the cine speed from -steps-step to step.
    /// </summary>
    double CineSpeed { get; set; }

    /// <summary>
    /// Gets or sets TimeAtLeftEdge.
    /// </summary>
    double TimeAtLeftEdge { get; set; }

    /// <summary>
    /// Gets the amount of loops played up to this point.
    /// </summary>
    int CineLoops { get; }

    /// <summary>
    /// Gets or sets repeat count from 1 to inf.
    /// </summary>
    int CineCycle { get; set; }

    /// <summary>
    /// Gets the amount of frame in the recording.
    /// </summary>
    int FrameCount { get; }

    /// <summary>
    /// Gets the scan UP or DOWN interval given current time.
    /// </summary>
    TimeInterval TimeMotionInterval { get; }

    /// <summary>
    /// Gets or sets Sweep speed from 0.1 to 20.0.
    /// </summary>
    double SweepSpeed { get; set; }

    /// <summary>
    /// Plays the cine sequence.
    /// </summary>
    void Play();

    /// <summary>
    /// Plays the cine sequence.
    /// </summary>
    void Replay();

    /// <summary>
    /// Pauses the cine sequence.
    /// </summary>
    void Pause();

    /// <summary>
    /// It adjust the cine display time and the cine display frame appropriately.
    /// </summary>
    /// <param name="deltaTime">The adjusting time.</param>
    /// <param name="isHorSweep">Whether horizway sweep or not.</param>
    void AdjustCurrentTime(double deltaTime, bool isHorSweep);

    /// <summary>
    /// Occurs when the CurrentFrame value changes.
    /// </summary>
    event EventHandler<NotifyEventArgs<int>> CurrentFrameChanging;

    /// <summary>
    /// Occurs when the cine view reaches cine end.
    /// </summary>
    event EventHandler ReachCineEnd;
}
