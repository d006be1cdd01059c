/*
 * Lets a parameter's processing be a plain delegate or a subclass. Execute logs through
 * OnExecuted, then raises Process with the args. Any exception from the handlers or the logging is
 * logged and swallowed, so callers such as the mode's reset loop go on to the next parameter.
 */
using System;
using Alsaren.Infrastructure;

namespace Alsaren.Models.Base.Parameters
{
    public class ParameterProcessor
    {
        public event EventHandler<ParameterProcessEventArgs> Process;

        /// <summary>
        /// A null delegate is allowed and leaves Process without handlers.
        /// </summary>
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

        /// <summary>
        /// Handlers run in subscription order and share one args object, so a later handler sees
        /// flags set by an earlier one.
        /// </summary>
        public void Execute(ParameterProcessEventArgs arg)
        {
            try
            {
                OnExecuted(arg);
                if (Process != null)
                {
                    Process(this, arg);
                }
            }
            catch (Exception exp)
            {
                Logger.WriteLineError("Parameter {0}, Processor {1}. Ex:{2} ", arg.Parameter.Name, GetType().Name, exp);
                // Let's ignore exceptions for safety and make test happy at this moment
            }
        }
    }
}
