// Stand-in for the in-house DICOM library's service class users (SCUs). The storage, worklist,
// MPPS and print SCPs are other machines (PACS, RIS, film printer): each call is handed on to a
// dcmtk tool (see Dcmtk.cs) with the SCU's titles, host and port. MPPS, for which dcmtk has no
// tool, fails with DicomNetworkUnavailableException.
using System;
using System.Collections.Generic;
using System.Diagnostics;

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

        /// <summary>The dcmtk tool at work for this SCU, if any.</summary>
        internal Process Running { get; set; }

        /// <summary>Verification (C-ECHO) against the SCP (echoscu): true when it answers.</summary>
        public bool TestScp()
        {
            string output;
            return Dcmtk.Run(this, "echoscu", Peer(), out output) == 0;
        }

        /// <summary>Aborts the association in progress: the tool at work is ended.</summary>
        public void Abort()
        {
            var running = Running;
            try
            {
                if (running != null) running.Kill();
            }
            catch (InvalidOperationException)
            {
                // It has ended already.
            }
        }

        /// <summary>The tool's options, then this SCU's titles and the SCP's host and port.</summary>
        internal List<string> Peer(params string[] options)
        {
            var args = new List<string>(options);
            if (!string.IsNullOrEmpty(LocalAet)) args.AddRange(new[] { "-aet", LocalAet });
            if (!string.IsNullOrEmpty(ScpAet)) args.AddRange(new[] { "-aec", ScpAet });
            args.Add(ScpHost ?? string.Empty);
            args.Add(ScpPort.ToString());
            return args;
        }

        protected Exception Unavailable(string operation)
        {
            return new DicomNetworkUnavailableException(string.Format("{0} to {1}@{2}:{3}: dcmtk has no tool for it", operation, ScpAet, ScpHost, ScpPort));
        }
    }

    /// <summary>A dcmtk tool failed (its output is the message).</summary>
    public class DicomScuException : Exception
    {
        public DicomScuException(string message) : base(message)
        {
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
        /// <summary>C-STORE of a DICOM file (storescu).</summary>
        public void Store(string fileName)
        {
            var args = Peer();
            args.Add(fileName);
            Dcmtk.Check(this, "storescu", args);
        }
    }
}
