/*
 * Holds one queued export's work, its state and progress. Run, called by the queue's worker, moves
 * State from Waiting to Working and then to Completed, Cancelled or Error, turning exceptions into
 * states. The work reports through ReportProgress and may block in AskInput until another thread
 * calls Continue or Cancel, which share the _answered event. StateChanged fires on every state and
 * progress change, from the thread that made the change.
 */
using System;
using System.Threading;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.ArchiveModule.Exporters.V2
{
    /// <summary>
    /// Written from its callers: one export of the queue, its progress (0 to 100) and state; the
    /// export's work may stop to ask the user (QueryInput, answered through Continue) and is
    /// stopped by Cancel.
    /// </summary>
    public class ExportStatus
    {
        /// <summary>
        /// Waiting is the default, so a new status is Waiting until Run starts it.
        /// </summary>
        public enum TransferState
        {
            Waiting,
            Working,
            InputRequired,
            Completed,
            Cancelled,
            Error
        }

        private readonly Action<ExportStatus> _work;
        /// <summary>
        /// Set by Continue or Cancel; manual reset, so it stays set until the next AskInput resets
        /// it.
        /// </summary>
        private readonly ManualResetEvent _answered = new ManualResetEvent(false);
        private WizardButtonEnum _answer;

        public ExportStatus(string title, Action<ExportStatus> work)
        {
            Title = title;
            _work = work;
        }

        public event EventHandler StateChanged;

        public event EventHandler<InputEventArgs> QueryInput;

        public string Title { get; private set; }

        public string ErrorPrompt { get; private set; }

        public double Progress { get; private set; }

        public TransferState State { get; private set; }

        public bool IsCancelled { get; private set; }

        /// <summary>
        /// Progress changes share the StateChanged event with state changes.
        /// </summary>
        public void ReportProgress(double progress)
        {
            Progress = progress;
            OnStateChanged();
        }

        /// <summary>
        /// Asks the user from the export's thread and waits for the answer; a cancel answers
        /// No.
        /// </summary>
        public WizardButtonEnum AskInput(string title, string message, WizardButtonEnum buttons)
        {
            // Reset before raising QueryInput, so a handler that answers at once through Continue
            // still releases the WaitOne below.
            _answered.Reset();
            SetState(TransferState.InputRequired);
            var handler = QueryInput;
            // The handler runs on the export's own thread; anything it does blocks the export
            // until it returns.
            if (handler != null) handler(this, new InputEventArgs(title, message, buttons));
            _answered.WaitOne();
            SetState(TransferState.Working);
            // After a cancel the answer is No, whatever Continue may have set earlier.
            return IsCancelled ? WizardButtonEnum.No : _answer;
        }

        public void Continue(WizardButtonEnum answer)
        {
            _answer = answer;
            _answered.Set();
        }

        public void Cancel()
        {
            // Only sets the flag and wakes any waiting AskInput; the work stops when it calls
            // ThrowIfCancelled or returns.
            IsCancelled = true;
            _answered.Set();
        }

        public void ThrowIfCancelled()
        {
            if (IsCancelled) throw new OperationCanceledException();
        }

        internal void Run()
        {
            // An export cancelled before its turn becomes Cancelled without running its work.
            if (IsCancelled)
            {
                SetState(TransferState.Cancelled);
                return;
            }
            SetState(TransferState.Working);
            try
            {
                _work(this);
                // Work that returns normally after a cancel still ends Cancelled, not Completed.
                SetState(IsCancelled ? TransferState.Cancelled : TransferState.Completed);
            }
            catch (OperationCanceledException)
            {
                SetState(TransferState.Cancelled);
            }
            catch (Exception ex)
            {
                // Any other exception ends the export in Error, keeping only its message for
                // display.
                ErrorPrompt = ex.Message;
                SetState(TransferState.Error);
            }
        }

        private void SetState(TransferState state)
        {
            State = state;
            OnStateChanged();
        }

        private void OnStateChanged()
        {
            var handler = StateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The question an export asks the user.
    /// </summary>
    public class InputEventArgs : EventArgs
    {
        public InputEventArgs(string title, string message, WizardButtonEnum buttons)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public WizardButtonEnum Buttons { get; private set; }
    }
}
