/*
 * Live CBI time mark with two start and stop pairs, Start and Stop for the first and Start2 and
 * Stop2 for the second, plus a started flag for each and a change event.
 */
using System;

namespace Alsaren.Models.Base.Visuals
{
    public interface ILiveCbiTimeMark : ICbiTimeMark
    {
        event EventHandler IsStartedChanged;
        bool IsStarted { get; }
        bool IsStarted2 { get; }
        bool IsWorkingInCbi { get; }

        void Start();

        void Stop();

        void Start2();

        void Stop2();
    }
}
