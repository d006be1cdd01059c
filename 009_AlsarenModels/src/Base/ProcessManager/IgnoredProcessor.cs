/*
 * Shared parameter processor that handles a parameter by writing a verbose log entry naming it and
 * then marking it handled.
 */
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ProcessManager
{
	public class IgnoredProcessor : ParameterProcessor
	{
		private static readonly IgnoredProcessor Processor = new IgnoredProcessor();

		public static IgnoredProcessor Instance => Processor;

		protected override void OnExecuted(ParameterProcessEventArgs e)
		{
			Logger.WriteLineVerbose("Parameter {0} ignored", e.Parameter.Name);
			e.Handled = true;
		}
	}
}
