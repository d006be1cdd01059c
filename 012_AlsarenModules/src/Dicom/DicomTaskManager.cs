/*
 * Extends the task manager so that closing first notifies Closing subscribers, then cancels all
 * tasks, then runs the base close.
 */
using UtilityService;
using System;
using System.Threading;

namespace Alsaren.Modules.Dicom
{
    public class DicomTaskManager : TaskManager
    {
        public event EventHandler Closing;

        public DicomTaskManager(string name, ThreadPriority priority = ThreadPriority.Normal)
            : base(name, priority)
        {

        }

        protected virtual void OnClosing()
        {
            // Copying to a local keeps a concurrent unsubscribe from nulling the delegate between
            // check and call.
            EventHandler handler = Closing;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public override void Close()
        {
            OnClosing();
            CancelAllTasks();
            base.Close();
        }
    }
}
