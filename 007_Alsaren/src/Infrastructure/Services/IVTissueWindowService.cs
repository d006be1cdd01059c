/*
 * State of a progress window: title, messages, the busy and open flags and a nullable
 * ProgressValue are settable, while IsCancelRequest is read-only and paired with OnCancel and
 * CancelCompleted.
 */
using System;

namespace Alsaren.Infrastructure.Services
{
    public interface IVTissueWindowService
    {
        string CompleteMessage { get; set; }
        event EventHandler Completed;

        bool IsBusy { get; set; }
        bool IsCancelRequest { get; }

        bool IsOpen { get; set; }

        string Message { get; set; }

        event EventHandler OnCancel;

        event EventHandler OnWindowLoaded;
        int? ProgressValue { get; set; }

        string Title { get; set; }
        void CancelCompleted();
    }
}
