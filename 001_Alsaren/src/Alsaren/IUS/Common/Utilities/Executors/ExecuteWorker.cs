using System;

namespace Alsaren.IUS.Common.Utilities.Executors
{
    /// <summary>
    /// One queued job: the method and the parameter it runs with.
    /// </summary>
    public class ExecuteWorker<T> where T : class
    {
        private readonly Func<T, bool> _executeMethod;

        public T Parameter { get; }

        public ExecuteWorker(Func<T, bool> executeMethod, T parameter)
        {
            _executeMethod = executeMethod;
            Parameter = parameter;
        }

        /// <summary>
        /// Returns the job's result; a job that throws counts as failed.
        /// </summary>
        public bool Run()
        {
            try
            {
                return _executeMethod(Parameter);
            }
            catch (Exception ex)
            {
                Log.Logger.WriteLineError($"ExecuteWorker run error:{ex}");
                return false;
            }
        }
    }
}
