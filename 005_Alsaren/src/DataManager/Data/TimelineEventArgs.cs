/*
 * Event arguments that carry one TimeStamp, set in the constructor and read-only to subscribers.
 */
using System;

namespace Alsaren.DataManager.Data
{
    public class TimelineEventArgs : EventArgs
    {
        public TimeStamp TimeStamp { get; private set; }
        /// <summary>创建事件实例。the new Instance.
        /// </summary>
        public TimelineEventArgs(TimeStamp time)
        {
            TimeStamp = time;
        }
    }
}
