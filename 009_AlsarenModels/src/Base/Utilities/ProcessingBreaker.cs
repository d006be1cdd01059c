/*
 * Counts nested pauses handed out as disposables and runs the optional process action when a
 * dispose brings the count back to zero.
 */
using System;

namespace Alsaren.Models.Base.Utilities
{
	public class ProcessingBreaker
	{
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
				_breaker._count--;
				// Only the outermost dispose runs Process, e.g. two nested pauses take the count
				// 2, then 1 with no run, then 0 with a run.
				if (!_breaker.Paused)
				{
					_breaker.Process();
				}
			}
		}

		private readonly Action _process;

		private int _count;

		public bool Paused => _count > 0;

		public IDisposable PauseProcessing()
		{
			return new Breaker(this);
		}

		public ProcessingBreaker()
		{
		}

		public ProcessingBreaker(Action process)
		{
			_process = process;
		}

		protected virtual void Process()
		{
			_process?.Invoke();
		}
	}
}
