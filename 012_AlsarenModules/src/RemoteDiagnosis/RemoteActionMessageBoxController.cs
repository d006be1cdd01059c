/*
 * Wraps a caller-supplied action in a message-box controller. Running the public Action resets the
 * closed flag, posts a translated "executing" text, runs the wrapped action through a
 * TimeoutableExecutor with a five-second limit, and always closes at the end. Close and UpdateInfo
 * post themselves to Dispatcher when called from another thread, so Dispatcher must be set before
 * Action runs. The setters raise their change events only when the value actually changes. The
 * interface exposes read-only views of the same fields.
 */
using System;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using UtilityService;

namespace Alsaren.Modules.RemoteDiagnosis
{
    public class RemoteActionMessageBoxController : IActionMessageBoxController, IDisposable
    {
        private const string ActionName = "Remote action";

        private const int TimeoutSeconds = 5;

        private readonly NotificationList<ButtonCommand> _commands;

        private readonly TimeoutableExecutor _timeoutableExecutor;

        private string _info;

        private string _input;

        private bool _showInput;

        private string _title;

        /// <summary>
        /// Set back to false each time Action starts. OnClosed sets it after raising Closed, so a
        /// second Close in the same run raises nothing.
        /// </summary>
        private bool _isClosed = false;

        public event EventHandler Closed;

        public event EventHandler InfoChanged;

        public event EventHandler InputChanged;

        public event EventHandler ShowInputChanged;

        public event EventHandler TitleChanged;

        public event EventHandler<CollectionChangedArgs<ButtonCommand>> CommandsChanged;

        #region Properties

        public Action Action
        {
            get;
            private set;
        }

        Action IActionMessageBoxController.Action
        {
            get { return Action; }
        }

        IReadableList<ButtonCommand> IActionMessageBoxController.Commands
        {
            get { return _commands; }
        }

        public string Info
        {
            get { return _info; }
            set
            {
                if (_info != value)
                {
                    _info = value;
                    OnInfoChanged();
                }
            }
        }

        public string Input
        {
            get { return _input; }
            set
            {
                if (_input != value)
                {
                    _input = value;
                    OnInputChanged();
                }
            }
        }

        string IActionMessageBoxController.Info
        {
            get { return _info; }
        }

        bool IActionMessageBoxController.ShowInput
        {
            get { return _showInput; }
        }

        string IActionMessageBoxController.Title
        {
            get { return _title; }
        }

        public bool ShowInput
        {
            get { return _showInput; }
            set
            {
                if (_showInput != value)
                {
                    _showInput = value;
                    OnShowInputChanged();
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnTitleChanged();
                }
            }
        }
        
        /// <summary>
        /// Used by Close and UpdateInfo both to test for thread access and to post work at
        /// Background priority.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        #endregion

        #region Constructors
        public RemoteActionMessageBoxController(Action action)
        {
            // Close is the executor's third argument, so the box can close from that path as well
            // as from the finally block below.
            _timeoutableExecutor = new TimeoutableExecutor(ActionName, action, Close);
            Action = new Action(() =>
            {
                try
                {
                    _isClosed = false;
                    UpdateInfo(TranslateHelper.Translate("vCloudActionExecuting", true, false));
                    // 5 seconds times 1000 gives the 5000 passed to the executor.
                    _timeoutableExecutor.ExecuteAction(TimeoutSeconds * 1000);
                }
                finally
                {
                    // Runs even when the executor throws; OnClosed's flag keeps the second close
                    // from raising Closed again.
                    Close();
                }
            });
            _commands = new NotificationList<ButtonCommand>();
        }

        #endregion

        private void Close()
        {
            if (Dispatcher.CheckAccess())
            {
                OnClosed();
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(OnClosed));
            }
        }

        /// <summary>
        /// Title changes only when a non-empty title is given, and it is set before Info. Calls
        /// from another thread re-post this method with the same arguments.
        /// </summary>
        private void UpdateInfo(string info, string title = null)
        {
            if (Dispatcher.CheckAccess())
            {
                if (!string.IsNullOrEmpty(title))
                {
                    Title = title;
                }
                Info = info;
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<string, string>(UpdateInfo), info, title);
            }
        }

        protected virtual void OnInfoChanged()
        {
            var args = InfoChanged;
            if (args != null) args(this, EventArgs.Empty);
        }

        protected virtual void OnTitleChanged()
        {
            var args = TitleChanged;
            if (args != null) args(this, EventArgs.Empty);
        }

        protected virtual void OnInputChanged()
        {
            var args = InputChanged;
            if (args != null) args(this, EventArgs.Empty);
        }

        protected virtual void OnShowInputChanged()
        {
            var args = ShowInputChanged;
            if (args != null) args(this, EventArgs.Empty);
        }

        protected virtual void OnClosed()
        {
            // Guards against raising Closed more than once for a run, for example when the
            // executor and the finally block both call Close.
            if (_isClosed) return;
            var args = Closed;
            if (args != null) args(this, EventArgs.Empty);
            _isClosed = true;
        }

        protected virtual void OnCommandsChanged(CollectionChangedArgs<ButtonCommand> e)
        {
        }

        public void Dispose()
        {
        }
    }
}
