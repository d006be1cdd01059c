/*
 * Work order extras: a settable appointment time, diagnosis packages and the order id.
 */
using System;

namespace Alsaren.Models.Base.ImageStorage
{
    public interface IWorkOrderAppendix
    {
        DateTime AppointDateTime { get; set; }
        string DiagnosisPackages { get; }
        string WorkOrderId { get; }
    }
}
