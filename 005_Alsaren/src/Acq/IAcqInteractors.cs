using System;
using Alsaren.DataManager.Infrastructure;

namespace Alsaren.Acq
{
    /// <summary>
    /// Used in overall acq package
    /// </summary>
    public enum HwErrorMsgId
    {
        /// <summary>
        /// Errors start at 10, and the later members follow on as 11 and 12.
        /// </summary>
        None = 0,
        /// <summary>
        /// Failed to communicate with nucleus board
        /// </summary>
        Error_HwTimeout = 10,
        /// <summary>
        /// Failed to calculate Acq. settings for current imaging mode. Unable to go into live scan.
        /// </summary>
        Error_AcqCalc,
        /// <summary>
        /// did not receive any image data within the beam delay from nucleus after starting imaging.
        /// </summary>
        Error_FirstImageTimeout,
    }

    /// <summary>
    /// Acq inteface.  
    /// </summary>
    public interface IAcqReceiver
    {
        bool IsHardwareReady { get; }

        /// <summary>
        /// frameAddress points to frameSize bytes of unmanaged frame data, valid only as long as
        /// the caller keeps it.
        /// </summary>
        void OnFrameData(int dataId, double frameTime, IntPtr frameAddress, int frameSize, int volumePos); 
        void OnSetParam(int id, RecordParams paramName, object value);
    }
}
