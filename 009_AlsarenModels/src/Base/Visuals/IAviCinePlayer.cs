/*
 * Cine player for AVI playback. It adds a video frame rate and events for timer ticks, media open
 * and end, play, pause and jumps; OnAviJump takes a step, and GetCurrentTime returns a double.
 */
using System;

namespace Alsaren.Models.Base.Visuals
{
    public interface IAviCinePlayer: ICinePlayer
    {
        double VideoFrameRate { get; set; }

        event EventHandler<double> TimerTick;

        event EventHandler<double> MediaOpened;

        event EventHandler MediaEnded;

        event EventHandler AviPlayed;

        event EventHandler AviPaused;

        event EventHandler<double> AviJump;

        void OnAviJump(double step);

        double GetCurrentTime();
    }
}
