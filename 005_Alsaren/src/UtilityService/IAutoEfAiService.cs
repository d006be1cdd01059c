/*
 * Declares a disposable contract for loading and unloading a diagnosis model and for starting a
 * calculation with frame count and cm-per-pixel scale. Image buffers are then pushed one at a
 * time. Stopping returns results keyed by double.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.DataTypes;

namespace UtilityService
{
    public interface IAutoEfAiService : IDisposable
    {
        void LoadDiagnosisModel();
        void UnLoadDiagnosisModel();
        void StartAutoEfCalculation(long totalFrameCount, double cmPerPixel);
        void PushOneImageForAutoEf(byte[] dstDataArray, IntRect viewPort, int dstChannel, double frameTime);
        Dictionary<double, AiLvVolumeResult> StopAutoEfCalculation(IntRect viewPort);
    }
}
