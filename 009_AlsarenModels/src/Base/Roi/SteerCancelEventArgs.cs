/*
 * Cancelable event data that also carries an integer step, set by the constructor.
 */
using System.ComponentModel;

namespace Alsaren.Models.Base.Roi
{
	public class SteerCancelEventArgs : CancelEventArgs
	{
		public int Step { get; set; }

		public SteerCancelEventArgs(int step, bool cancel) : base(cancel)
		{
			Step = step;
		}
	}
}
