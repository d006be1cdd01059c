/*
 * Wraps an action in a time-limited executor whose timeout handler aborts the given DICOM SCU and
 * then throws a TimeoutException naming the action; the SCU stays available through DicomScu.
 */
using Alsaren.Models.Dicom.Network.SCU;
using System;

namespace Alsaren.Modules.Dicom
{
    class DicomScuExecutor : UtilityService.TimeoutableExecutor
    {
        public DicomScu DicomScu { get; private set; }

        public DicomScuExecutor(DicomScu dicomScu, string actionName, Action action)
            : base(actionName, action, () =>
            {
                dicomScu.Abort();

                throw new TimeoutException(string.Format("Execute {0} timeout.", actionName));
            })
        {
            this.DicomScu = dicomScu;
        }
    }
}
