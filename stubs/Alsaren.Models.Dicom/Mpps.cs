// Stand-in for the in-house DICOM library's MPPS SCU (modality performed procedure step) and the
// worklist / MPPS error types. The MPPS SCP is another machine and dcmtk has no MPPS tool to hand
// the call on to: N-CREATE fails with DicomNetworkUnavailableException (see DicomScu.cs).
using System;

namespace Alsaren.Models.Dicom.Network.Scu.MPPS
{
    /// <summary>A performed procedure step created on the SCP.</summary>
    public interface IMppsItem
    {
        /// <summary>N-SET of the step to COMPLETED.</summary>
        void Complete();
    }

    public class DicomMppsScu : SCU.DicomScu
    {
        /// <summary>N-CREATE of the step for an exam (the workstation's IExamInfo).</summary>
        public IMppsItem CreateMppsItem(object exam)
        {
            throw Unavailable("MPPS N-CREATE");
        }
    }
}

namespace Alsaren.Models.Dicom.Network.Scu
{
    public class DicomWorklistException : Exception
    {
        public DicomWorklistException() { }

        public DicomWorklistException(string message) : base(message) { }
    }

    public class DicomWorklistConnectionException : DicomWorklistException { }

    public class DicomWorklistTimeoutException : DicomWorklistException { }

    public class DicomMppsException : Exception
    {
        public DicomMppsException() { }

        public DicomMppsException(string message) : base(message) { }
    }

    public class DicomMppsConnectionException : DicomMppsException { }

    public class DicomMppsTimeoutException : DicomMppsException { }
}
