/*
 * A single call hands a critical exception to the implementer's reporting.
 */
using System;

namespace Alsaren.Infrastructure.Interfaces
{
    public interface IExceptionReporter
    {
        void ReportCriticalException(Exception ex);
    }
}
