// Stand-in for the IMAPI2 COM interop (IMAPI2InteropLib): the disc master, recorder and data
// format objects the optical media detector uses. The optical recorder is a device: this stand-in
// finds no supported environment and no recorder, so nothing is ever burned or probed.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace IMAPI2InteropLib
{
    public interface MsftDiscMaster2 : IEnumerable
    {
        bool IsSupportedEnvironment { get; }
    }

    public class MsftDiscMaster2Class : MsftDiscMaster2
    {
        private readonly List<string> _recorderIds = new List<string>();

        public bool IsSupportedEnvironment
        {
            get { return false; }
        }

        public IEnumerator GetEnumerator()
        {
            return _recorderIds.GetEnumerator();
        }
    }

    public interface IDiscRecorder2
    {
        void InitializeDiscRecorder(string recorderUniqueId);
    }

    public interface MsftDiscRecorder2 : IDiscRecorder2
    {
    }

    public class MsftDiscRecorder2Class : MsftDiscRecorder2
    {
        public string ActiveDiscRecorder { get; private set; }

        public void InitializeDiscRecorder(string recorderUniqueId)
        {
            ActiveDiscRecorder = recorderUniqueId;
        }
    }

    /// <summary>
    /// Created with new, as a COM class interface is; the stand-in's class behind it is managed.
    /// </summary>
    [ComImport, Guid("5E3D4A0C-8C36-4F25-9C4D-2B1E6A7F3D10"), CoClass(typeof(MsftDiscFormat2DataClass))]
    public interface MsftDiscFormat2Data
    {
        IDiscRecorder2 Recorder { get; set; }

        string ClientName { get; set; }

        bool MediaHeuristicallyBlank { get; }

        bool IsCurrentMediaSupported(IDiscRecorder2 recorder);

        bool IsRecorderSupported(IDiscRecorder2 recorder);
    }

    /// <summary>
    /// Supports no recorder: without a recorder there is no medium to report on.
    /// </summary>
    public class MsftDiscFormat2DataClass : MsftDiscFormat2Data
    {
        public IDiscRecorder2 Recorder { get; set; }

        public string ClientName { get; set; }

        public bool MediaHeuristicallyBlank
        {
            get { return false; }
        }

        public bool IsCurrentMediaSupported(IDiscRecorder2 recorder)
        {
            return false;
        }

        public bool IsRecorderSupported(IDiscRecorder2 recorder)
        {
            return false;
        }
    }
}
