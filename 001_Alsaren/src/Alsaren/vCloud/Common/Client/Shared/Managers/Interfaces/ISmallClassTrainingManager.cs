using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// A small-class training session: the conference window and the shared screen's state.
    /// </summary>
    public interface ISmallClassTrainingManager : IClientManager
    {
        IntPtr CurrentConferenceWindowHandle { get; set; }

        /// <summary>
        /// Raised with whether the screen share started.
        /// </summary>
        event EventHandler<bool> ShareScreenHandler;

        /// <summary>
        /// Raised with whether the meeting screen window shows its player list.
        /// </summary>
        event EventHandler<bool> OnChangeStateMeetingScreenWindow;

        void ChangeStateMeetingScreenWindow(bool isListVisible);
    }
}
