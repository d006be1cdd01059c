/*
 * Wraps a Process event raised for a parameter, together with a verbose log entry. Execute runs
 * OnExecuted and then the subscribers, and it logs any exception instead of passing it to the
 * caller.
 */
using System;

using Alsaren.Infrastructure;

namespace Alsaren.Models.Base.Parameters
{
    public class ParameterProcessor
    {
        public event EventHandler<ParameterProcessEventArgs> Process;

        public ParameterProcessor(EventHandler<ParameterProcessEventArgs> processor)
        {
            if (processor != null)
            {
                Process += processor;
            }
        }

        public ParameterProcessor()
        {
        }

        protected virtual void OnExecuted(ParameterProcessEventArgs e)
        {
            Logger.WriteLineVerbose("Processor for {0} executed, process mode:{1}. Type:{2}.", e.Parameter.Name, e.ProcessMode, GetType().Name);
        }

        public void Execute(ParameterProcessEventArgs arg)
        {
            try
            {
                OnExecuted(arg);
                if (Process != null)
                {
                    // A subscriber that throws stops the remaining subscribers of this call, and
                    // the exception is only logged.
                    Process(this, arg);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Parameter {0}, Processor {1}. Ex:{2} ", arg.Parameter.Name, GetType().Name, ex);
            }
        }
    }
}
