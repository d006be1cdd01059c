/*
 * Carries a probe's state before and after a switch, with ProbeStates combined as bit flags.
 * RedefineIsCurrent lets code handling the event set or clear only the Current flag on NewStates,
 * leaving the other flags and OldStates unchanged.
 */
using System;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>
    /// Probe状态切换事件参数
    /// </summary>
    public class ProbeStatesEventArgs : EventArgs
    {
        /// <summary>
        /// 切换后状态
        /// </summary>
        public ProbeStates NewStates
        {
            get;
            private set;
        }

        /// <summary>
        /// 切换前状态
        /// </summary>
        public ProbeStates OldStates
        {
            get;
            private set;
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="oldStates"></param>
        /// <param name="newStates"></param>
        public ProbeStatesEventArgs(ProbeStates oldStates, ProbeStates newStates)
        {
            OldStates = oldStates;
            NewStates = newStates;
        }
        /// <summary>
        /// 强制设置Current状态
        /// </summary>
        /// <param name="isCurrent"></param>
        public void RedefineIsCurrent(bool isCurrent)
        {
            // OR adds the flag and AND with its complement removes it; repeating either call has
            // no further effect.
            if (isCurrent)
            {
                NewStates |= ProbeStates.Current;
            }
            else
            {
                NewStates &= ~ProbeStates.Current;
            }
        }
    }
}
