/*
 * Raises an Updated event when an object's content changes, and can hold that event back while the
 * object is locked. LockOnUpdating hands out IDisposable tokens that an UpdateLocker keeps in a
 * list. While any token is live, TryUpdate only marks a change as pending. Disposing the last
 * token calls back OnProcess, so several changes made under a lock produce one Updated event. On
 * the first lock, LockedOnUpdating lets listeners add their own tokens; the locker queues these
 * and disposes them right after this object's update, so dependent objects are released after it.
 * The locker is not serialized and is built again after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;

namespace Alsaren.Models.Base
{
    /// <summary>
    ///     Raise event when content changed.
    /// </summary>
    [Serializable]
    public abstract class UpdateObjectBase : IUpdateTransaction
    {
        /// <summary>
        /// Excluded from serialization, so the constructor creates it and deserialization
        /// builds it again.
        /// </summary>
        [NonSerialized]
        private UpdateLocker _locker;

        public static bool DebugCoordinate = false;


        /// <summary>
        ///     Notify the external world that visual object update. The visual object can only raise the event when no
        ///     transactions exist, which limit the overhead of event calculate and the rendering update.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Updated;

        /// <summary>
        /// Raised only when LockOnUpdating takes the object from unlocked to locked. Handlers add
        /// tokens to the list in the event args. Each token is disposed after this object's pending
        /// update has been processed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<NotifyEventArgs<List<IDisposable>>> LockedOnUpdating;

        /// <summary>
        /// True while at least one token returned by LockOnUpdating has not been disposed.
        /// </summary>
        public bool UpdateLocked
        {
            get { return _locker.Paused; }
        }

        protected UpdateObjectBase()
        {
            // Passing OnProcess links the locker's end-of-lock callback to this object's Updated
            // event.
            _locker = new UpdateLocker(OnProcess);
        }

        [OnDeserialized]
        private void OnDeserializedRebuildLocker(StreamingContext context)
        {
            // _locker is NonSerialized, so it is null after deserialization. Without this,
            // UpdateLocked, TryUpdate and LockOnUpdating would throw NullReferenceException on a
            // deserialized object.
            _locker = new UpdateLocker(OnProcess);
        }

        private void OnProcess(bool isModified)
        {
            // isModified is false when a lock was taken and released with no TryUpdate in between,
            // and then no event is raised.
            if (isModified)
                RaiseUpdate();
        }

        /// <summary>
        ///     Raise event <see cref="Updated" />.
        /// </summary>
        public void TryUpdate()
        {
            // While locked, the update is only flagged, and it is raised once when the last token
            // is disposed. For example, three TryUpdate calls under one lock give one Updated
            // event.
            if (_locker.Paused)
            {
                _locker.CacheUpdate();
            }
            else
                RaiseUpdate();
        }

        protected virtual void OnUpdated()
        {

        }
        
        private void RaiseUpdate()
        {
            // Exceptions from OnUpdated or from a handler are logged and swallowed. They therefore
            // do not reach the caller of TryUpdate or the locker's Process, but handlers later in
            // the invocation list are skipped.
            try
            {
                OnUpdated();
                var handler = Updated;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("UpdateObjectBase.RaiseUpdate failed, type:{0}, error:{1}.",
                    GetType(), ex);
            }
        }

        public IDisposable LockOnUpdating()
        {
            // The state is taken before locking so the unlocked-to-locked step can be detected.
            var before = UpdateLocked;
            var rs = _locker.PauseProcessing();
            // Only the outermost of nested locks raises LockedOnUpdating. A nested call only adds
            // another token, so two nested LockOnUpdating calls raise the event once.
            if(!before&&UpdateLocked)
            {
                var arg = new CancelNotifyEventArgs<List<IDisposable>>(new List<IDisposable>());
                OnLockedOnUpdating(arg);
                foreach (var breaker in arg.Instance)
                {
                    // CacheChildBreaker drops null tokens and tokens that are already queued.
                    _locker.CacheChildBreaker(breaker);
                }
            }
            // The caller must dispose this token. Disposing the last live token fires the pending
            // update and then disposes the queued child tokens.
            return rs;
        }

        private void OnLockedOnUpdating(NotifyEventArgs<List<IDisposable>> e)
        {
            var handler = LockedOnUpdating;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>
    /// A lock to limit the rate of an time-consuming process is invoked.
    /// </summary>
    public class UpdateLocker
    {
        #region Private members

        /// <summary>
        /// Callback that receives whether CacheUpdate was called since the last Process.
        /// </summary>
        private readonly Action<bool> _process;
        /// <summary>
        /// Live Breaker tokens. A non-empty list is what makes the locker Paused.
        /// </summary>
        private readonly List<IDisposable> _selfBreakers;
        /// <summary>
        /// Tokens from other objects, disposed in first-in, first-out order after _process runs.
        /// </summary>
        private readonly Queue<IDisposable> _childBreakers;
        /// <summary>
        /// Process sets this back to null after each callback.
        /// </summary>
        public object Tag { get; set; }
        private bool _isModified = false;

        #endregion

        public bool Paused
        {
            get { return _selfBreakers.Count > 0; }
        }

        public UpdateLocker(Action<bool> onEndTransaction)
        {
            _selfBreakers = new List<IDisposable>();
            _childBreakers = new Queue<IDisposable>();
            _process = onEndTransaction;
        }

        public IDisposable PauseProcessing()
        {
            // The Breaker constructor registers itself, so Paused is already true when this
            // returns.
            return new Breaker(this);
        }

        public void CacheChildBreaker(IDisposable breaker)
        {
            if (breaker != null && !_childBreakers.Contains(breaker))
            {
                _childBreakers.Enqueue(breaker);
            }
        }

        /// <summary>
        /// Runs the callback, clears Tag, then drains the child tokens. If the callback throws, the
        /// exception is logged and the child tokens stay queued until a later Process.
        /// </summary>
        void Process()
        {
            try
            {
                if (_process != null)
                {
                    _process(_isModified);
                }
                Tag = null;
                // Disposing a child token can run that token owner's own Process, so updates
                // cascade to dependent lockers.
                while (_childBreakers.Count > 0)
                {
                    var breaker = _childBreakers.Dequeue();
                    if (breaker != null)
                    {
                        breaker.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed execute UpdateLocker process.ex:{0}", ex);
            }
            finally
            {
                // Runs even when the callback threw, so the next lock starts with no pending
                // change.
                _isModified = false;
            }
        }

        public void CacheUpdate()
        {
            // Only sets the flag. Nothing runs until the last token is disposed.
            _isModified = true;
        }

        #region Nested Class

        /// <summary>
        /// Defer process until release the break.
        /// </summary>
        private class Breaker : IDisposable
        {
            readonly UpdateLocker _owner;

            public Breaker(UpdateLocker owner)
            {
                _owner = owner;
                // Registering in the constructor is what pauses the owner.
                _owner._selfBreakers.Add(this);
            }

            public void Dispose()
            {
                // A second Dispose of the same token removes nothing. If no other token is live,
                // it runs Process again with _isModified false, which raises no update.
                _owner._selfBreakers.Remove(this);
                // Only the release of the last live token triggers processing.
                if (!_owner.Paused)
                {
                    _owner.Process();
                }
            }
        }

        #endregion
    }
}
