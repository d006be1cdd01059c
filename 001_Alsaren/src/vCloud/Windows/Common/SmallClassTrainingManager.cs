/*
 * Holds the conference window's handle and passes the meeting screen list's visibility to
 * subscribers, with this manager as sender.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// A small-class training session's conference window and meeting screen state.
    /// </summary>
    internal class SmallClassTrainingManager : ClientManager, ISmallClassTrainingManager
    {
        public IntPtr CurrentConferenceWindowHandle { get; set; }

        public event EventHandler<bool> ShareScreenHandler;

        public event EventHandler<bool> OnChangeStateMeetingScreenWindow;

        public void ChangeStateMeetingScreenWindow(bool isListVisible)
        {
            OnChangeStateMeetingScreenWindow?.Invoke(this, isListVisible);
        }

        /// <summary>
        /// Disposal drops both events' subscribers, so views that subscribed are no longer
        /// referenced from here.
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            ShareScreenHandler = null;
            OnChangeStateMeetingScreenWindow = null;
        }
    }
}
