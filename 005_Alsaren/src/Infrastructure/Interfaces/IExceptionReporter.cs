/*
 * Declares reporting of critical exceptions and an event that carries a string message.
 */
using System;
namespace Alsaren.Infrastructure.Interfaces
{
    public interface IExceptionReporter
    {
        event Action<string> ExceptionHappening;

        void ReportCriticalException(Exception ex);
    }
}
