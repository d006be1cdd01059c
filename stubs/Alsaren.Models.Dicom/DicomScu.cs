// Stand-in for the in-house DICOM library's service class users (SCUs). The storage, worklist,
// MPPS and print SCPs are other machines (PACS, RIS, film printer); this stand-in has no DICOM
// network stack, so every call that would talk to an SCP fails with DicomNetworkUnavailableException
// and the workstation's callers take their error paths. Settings (titles, host, port, timeouts)
// are kept as set.
using System;

namespace Alsaren.Models.Dicom.Network.SCU
{
    public abstract class DicomScu
    {
        public string LocalAet { get; set; }

        public string ScpAet { get; set; }

        public string ScpHost { get; set; }

        public int ScpPort { get; set; }

        public static T CreateScu<T>() where T : DicomScu
        {
            return Activator.CreateInstance<T>();
        }

        /// <summary>Verification (C-ECHO) against the SCP.</summary>
        public bool TestScp()
        {
            throw Unavailable("C-ECHO");
        }

        /// <summary>Aborts the association in progress; with no association there is nothing to abort.</summary>
        public void Abort()
        {
        }

        protected Exception Unavailable(string operation)
        {
            return new DicomNetworkUnavailableException(string.Format("{0} to {1}@{2}:{3}: no DICOM network service in this build", operation, ScpAet, ScpHost, ScpPort));
        }
    }

    public class DicomNetworkUnavailableException : Exception
    {
        public DicomNetworkUnavailableException(string message) : base(message)
        {
        }
    }
}

namespace Alsaren.Models.Dicom.Network.Scu
{
    public class DicomStorageScu : SCU.DicomScu
    {
        /// <summary>C-STORE of a DICOM file.</summary>
        public void Store(string fileName)
        {
            throw Unavailable("C-STORE " + fileName);
        }
    }
}
