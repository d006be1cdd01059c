/*
 * Callback for one frame: data id, frame time, unmanaged address, size and volume position.
 */
using System;
using Alsaren.Acq;

namespace Alsaren.DataManager.Infrastructure.API;

public delegate void FrameDataHandler(int dataId,
    double frameTime,
    IntPtr frameAddress,
    int frameSize,
    int volumePos);
