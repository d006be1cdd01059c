using Alsaren.Models.Base;
using System;
using System.Printing;

namespace Alsaren.Modules.IO.Print
{
    /// <summary>
    /// A snapshot of a PrintSystemJobInfo taken at construction time. Later changes to the job are
    /// not reflected here, so a fresh proxy is needed to see the current state.
    /// </summary>
    public class PrintJobProxy
    {
        public PrintJobProxy(PrintSystemJobInfo info, string printerName)
        {
            JobName = info.JobName;
            IsRetained = info.IsRetained;
            IsUserInterventionRequired = info.IsUserInterventionRequired;
            IsBlocked = info.IsBlocked;
            IsDeleted = info.IsDeleted;
            IsOffline = info.IsOffline;
            IsPaperOut = info.IsPaperOut;
            IsPrinting = info.IsPrinting;
            IsSpooling = info.IsSpooling;
            // This repeats the assignment on the previous line, and the value is unchanged.
            IsSpooling = info.IsSpooling;
            IsInError = info.IsInError;
            IsRestarted = info.IsRestarted;
            IsPrinted = info.IsPrinted;
            IsDeleting = info.IsDeleting;
            IsDeleting = info.IsDeleting;
            IsPaused = info.IsPaused;
            IsCompleted = info.IsCompleted;
            TimeSinceStartedPrinting = info.TimeSinceStartedPrinting;
            TimeJobSubmitted = info.TimeJobSubmitted;
            JobIdentifier = info.JobIdentifier;
            PrinterName = printerName;
        }

        public string JobName
        {
            get;
            private set;
        }

        //
        // 摘要:
        //     Gets a value that indicates whether the job is retained in the print queue after
        //     printing.
        //
        // 返回结果:
        //     true if the job is retained in the print queue after printing; otherwise, false.
        public bool IsRetained { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the print job requires attention from a person.
        //
        // 返回结果:
        //     true if the job requires attention; otherwise, false.
        public bool IsUserInterventionRequired { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the print job is blocked.
        //
        // 返回结果:
        //     true if the print job is blocked; otherwise, false.
        public bool IsBlocked { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the job is deleted from the print queue.
        //
        // 返回结果:
        //     true if the job is deleted; otherwise, false.
        public bool IsDeleted { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the printer is out of paper.
        //
        // 返回结果:
        //     true if the printer is out of paper; otherwise, false.
        public bool IsPaperOut { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the printer is offline.
        //
        // 返回结果:
        //     true if the printer is offline; otherwise, false.
        public bool IsOffline { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the job has started document output.
        //
        // 返回结果:
        //     true if document output started; otherwise, false.
        public bool IsPrinting { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether an error condition exists on the print job.
        //
        // 返回结果:
        //     true if an error condition exists on the print job; otherwise, false.
        public bool IsInError { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the job is currently being spooled.
        //
        // 返回结果:
        //     true if the job is currently being spooled; otherwise, false.
        public bool IsSpooling { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the job is restarting after a hardware problem
        //     occurred.
        //
        // 返回结果:
        //     true if the job is restarting after a hardware device problem; otherwise, false.
        public bool IsRestarted { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the job has been printed.
        //
        // 返回结果:
        //     true if the job completed printing; otherwise, false.
        public bool IsPrinted { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the job is paused.
        //
        // 返回结果:
        //     true if a job is paused; otherwise, false.
        public bool IsPaused { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the job is in the process of being deleted.
        //
        // 返回结果:
        //     true if the job is being deleted; otherwise, false.
        public bool IsDeleting { get; private set; }
        //
        // 摘要:
        //     Gets a value that indicates whether the job is in the process of being completed.
        //
        // 返回结果:
        //     true if the job is being completed; otherwise, false.
        public bool IsCompleted { get; private set; }
        //
        // 摘要:
        //     Gets the number of seconds that have elapsed since the print job began.
        //
        // 返回结果:
        //     The number of seconds that have elapsed since the print job began.
        public int TimeSinceStartedPrinting { get; private set; }
        //
        // 摘要:
        //     Gets the time that the job was submitted to the print queue.
        //
        // 返回结果:
        //     The time that the job was submitted to the print queue.
        public DateTime TimeJobSubmitted { get; private set; }
        //
        // 摘要:
        //     Gets the job identifier.
        //
        // 返回结果:
        //     The job identifier.
        public int JobIdentifier { get; private set; }

        /// <summary>
        /// This is the name passed in by the caller, not a value read from the job info.
        /// </summary>
        public string PrinterName { get; private set; }
    }
}
