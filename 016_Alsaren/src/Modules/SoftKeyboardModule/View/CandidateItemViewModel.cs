using System;

namespace Alsaren.Modules.SoftKeyboardModule.View
{
    using Alsaren.Infrastructure.Commands;

    /// <summary>
    /// Encapsulates a <see cref="CandidateItem"/> object for applications primarily used in the Metro user interface (UI) 
    /// when requiring System.Windows.Input.ICommand implementations, because the UI framework library does not contain a built-in System.Windows.Input.ICommand class.
    /// </summary>
    public class CandidateItemViewModel : CommandBase
    {
        /// <summary>
        /// The candidate this command wraps; its text becomes the command's Description while
        /// active.
        /// </summary>
        private readonly CandidateItem _candidateItem;

        /// <summary>
        /// Gets or sets a value whether is activated.
        /// </summary>
        internal bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;

                    // Subscribes only while active and reads the current candidate right away, so
                    // an inactive instance holds no handler on the item.
                    if (_isActive)
                    {
                        _candidateItem.Updated += OnUpdated;
                        OnUpdated(_candidateItem, EventArgs.Empty);
                    }
                    else
                    {
                        _candidateItem.Updated -= OnUpdated;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CandidateItemViewModel"/> class.
        /// </summary>
        /// <param name="candidateItem">The candidate item the new instance will wrap.</param>
        public CandidateItemViewModel(CandidateItem candidateItem) : 
            base(string.Format("CandidateCommand{0}", candidateItem.Index), string.Empty)
        {
            _candidateItem = candidateItem;
            // Starts with no text so the command cannot execute until the first update supplies a
            // candidate.
            base.Description = string.Empty;
        }

        /// <summary>
        /// Occurred when <see cref="CandidateItem.Updated"/> raised.
        /// </summary>
        private void OnUpdated(object sender, EventArgs e)
        {
            base.Description = _candidateItem.Candidate;
        }

        /// <summary>
        /// Occurred when this instance executed.
        /// </summary>
        protected override void OnExecuted(object parameter)
        {
            _candidateItem.Execute();
        }

        /// <summary>
        /// Occurred when this instance executing.
        /// </summary>
        protected override bool CanExecute(object parameter)
        {
            // An empty candidate disables the command even when the base allows it.
            return base.CanExecute(parameter) &&
                   !string.IsNullOrEmpty(_candidateItem.Candidate);
        }

        /// <summary>
        /// Occurred when the value of the <see cref="CommandBase.Description"/> property changed.
        /// </summary>
        protected override void OnDescriptionChanged()
        {
            base.OnDescriptionChanged();
            // Description carries the candidate, so each change can flip CanExecute and bound
            // buttons must re-query.
            base.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Indicates whether this instance is activated.
        /// </summary>
        private bool _isActive;
    }
}
