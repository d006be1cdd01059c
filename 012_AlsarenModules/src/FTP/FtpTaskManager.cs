/*
 * Closing raises the Closing event, then calls CancelAllTasks, then the base Close, so subscribers
 * are notified before any task is cancelled.
 */
using Alsaren.Infrastructure;
using System;
using System.Threading;

namespace Alsaren.Modules.FTP
{
    public class FtpTaskManager : UtilityService.TaskManager
    {
        #region Event

        public event EventHandler Closing;

        #endregion

        public FtpTaskManager(string name, ThreadPriority priority = ThreadPriority.Normal) : base(name, priority)
        {
        }

        protected virtual void OnClosing()
        {
            var handler = this.Closing;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public override void Close()
        {
            this.OnClosing();
            CancelAllTasks();
            base.Close();
        }
    }
}
