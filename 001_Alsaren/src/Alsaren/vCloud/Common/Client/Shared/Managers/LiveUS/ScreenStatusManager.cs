/*
 * Holds the current screen orientation, which starts as Portrait, and raises ScreenStatusChanged
 * with the new value each time ChangeScreenStatus is called.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.LiveUS
{
    public class ScreenStatusManager : ClientManager, IScreenStatusManager         
    {
        public event EventHandler<ScreenStatus> ScreenStatusChanged;
        public ScreenStatus CurrentScreenStatus { get; private set; }

        public ScreenStatusManager()
        {
            CurrentScreenStatus = ScreenStatus.Portrait;
        }

        public void ChangeScreenStatus(ScreenStatus screenStatus)
        {
            CurrentScreenStatus = screenStatus;
            // Raised with a null sender, even when the value did not change.
            ScreenStatusChanged?.Invoke(null, screenStatus);
        }
    }
}
