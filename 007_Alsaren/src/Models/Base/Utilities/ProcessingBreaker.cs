using System;

namespace Alsaren.Models.Base.Utilities
{
    public class ProcessingBreaker
    {
        #region Private Fields
        private readonly Action _process;
        private int _count;
        #endregion

        #region Public Properties
        public bool Paused
        {
            get { return _count > 0; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Pauses the specific processing until the closing of the returned <see cref="IDisposable"/> instance.
        /// </summary>
        /// <returns>instance to resume processing.</returns>
        public IDisposable PauseProcessing()
        {
            // Each call increments the count, and the returned handle must be disposed exactly
            // once.
            return new Breaker(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingBreaker"/> class.
        /// </summary>
        public ProcessingBreaker()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingBreaker"/> class.
        /// </summary>
        /// <param name="process">The action to call after resume processing.</param>
        public ProcessingBreaker(Action process)
        {
            _process = process;
        }
        #endregion

        #region Nested Types
        private class Breaker : IDisposable
        {
            private readonly ProcessingBreaker _breaker;
            public Breaker(ProcessingBreaker breaker)
            {
                _breaker = breaker;
                breaker._count++;
            }
            public void Dispose()
            {
                // Disposing twice decrements again, which would unbalance the count.
                _breaker._count--;
                // The action runs only when the last pause ends. It does not run for inner
                // resumes.
                if (!_breaker.Paused && _breaker._process != null)
                {
                    _breaker._process();
                }
            }
        }
        #endregion

    }
}
