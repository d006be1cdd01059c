/*
 * Keeps an adorner's data in step with its source only while it is visible. CheckModify marks it
 * dirty when OnCheckModification agrees. A later Reload runs OnDownload under the LockOnUpdating
 * lock and then clears the flag. A thrown exception leaves the flag set for the next Reload, for
 * up to five attempts in a row.
 */
using System;
using Alsaren.DataManager;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Adorners
{
    public abstract class SychroAdorner : UpdateObjectBase, ISychroAdorner
    {
        private const int RetryCountOnFailed = 5;

        /// <summary>
        /// Counts down on each thrown attempt. It returns to RetryCountOnFailed after any completed
        /// download or after the retries run out.
        /// </summary>
        private int _retryOnDownloadFailed;

        private bool _isVisible;

        public event EventHandler IsVisibleChanged;

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;

                    OnIsVisibleChanged();
                }
            }
        }

        protected bool IsDirty { get; private set; }

        public string Name { get; }

        protected SychroAdorner(string name) : this()
        {
            Name = name;
        }

        protected SychroAdorner()
        {
            _retryOnDownloadFailed = RetryCountOnFailed;
        }

        public void CheckModify(UpdateIdEnum modificationType)
        {
            var needModify = false;

            if (IsVisible)
            {
                needModify = OnCheckModification(modificationType);
            }

            if (needModify)
            {
                IsDirty = true;

            }
        }

        /// <summary>
        /// The default treats every update id as a modification.
        /// </summary>
        protected virtual bool OnCheckModification(UpdateIdEnum modificationType)
        {
            return true;
        }

        public void Reload()
        {
            // A hidden adorner never downloads, and any pending change is dropped.
            if (!IsVisible)
            {
                IsDirty = false;
            }

            if (IsDirty)
            {
                IDisposable lockOnUpdating = null;
                try
                {
                    lockOnUpdating = LockOnUpdating();

                    var downloadResult = OnDownload();

                    _retryOnDownloadFailed = RetryCountOnFailed;
                    // Cleared even when OnDownload returns false; that case is only logged, not
                    // retried.
                    IsDirty = false;

                    if (!downloadResult)
                    {
                        Logger.WriteLineWarning("{0}, Download data from native failed!", GetType().Name);
                    }

                }
                catch (Exception ex)
                {
                    _retryOnDownloadFailed--;
                    // Example: five throws in a row take the counter from 5 to 0, so it resets to
                    // 5 and IsDirty clears. Nothing reloads until CheckModify marks the adorner
                    // again.
                    if (_retryOnDownloadFailed == 0)
                    {
                        _retryOnDownloadFailed = RetryCountOnFailed;
                        IsDirty = false;
                    }

                    Logger.WriteLineError("SychroAdorner.Reload failed, ex:{0}.", ex);
                }
                finally
                {
                    // Null when LockOnUpdating itself threw, which also counts as a failed
                    // attempt.
                    lockOnUpdating?.Dispose();
                }
            }
        }

        protected virtual bool OnDownload()
        {
            return false;
        }

        protected virtual void OnIsVisibleChanged()
        {
            IsVisibleChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
