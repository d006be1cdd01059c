/*
 * Scan control contract in which RecordParams parameters are set with or without an object id and
 * read back by id. Scanning is toggled through Start or ForceStart, and scanners are created per
 * ScanTypeEnum. Acquisition stop and quick start are returned as IDisposable handles, and hardware
 * faults surface through HardwareError.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Enums;
using Alsaren.Models.Base.DataAcq;

namespace Alsaren.Models.Base
{
    public interface IScanController
    {
        /// <summary>
        /// This overload targets a specific object by objectId, while the one below takes none.
        /// </summary>
        void                 SetParameter(RecordParams parameterName, object objectId, object data);

        void                 SetParameter(RecordParams parameterName, object data);

        /// <summary>
        /// checkFrame defaults to false.
        /// </summary>
        void                 ForceStart(bool start, bool checkFrame = false);

        bool                 Start { get; set; }

        IScanner             CreateScanner(ScanTypeEnum name);

        /// <summary>
        /// The result is IDisposable, so callers can bound its effect with a using block.
        /// </summary>
        IDisposable          CreateAcqStopper();

        void                 WaitFirstFrameRender();

        void                 PreFreezeSynchronize();

        object               GetParameter(RecordParams parameterName, object objectId);

        bool                 ThreedProbesRunning { get; }

        void                 ResetTimeout();

        bool                 SupportMode(string modeName, out bool defined);

        /// <summary>
        /// freezeOnly defaults to true.
        /// </summary>
        bool                 RequestGc(bool fullGc, bool freezeOnly = true);

        bool                 EnableBackendCommunication { get; }

        IDisposable          QuickStartScan();

        void                 OnHwPowerOnOff(bool powerOff);

        void                 Stop3DMotorDriverIfNeeded();

        event EventHandler<AcqErrorHandlerEventArgs> HardwareError;
    }
}
