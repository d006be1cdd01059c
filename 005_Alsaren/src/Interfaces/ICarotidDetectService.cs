/*
 * Declares a carotid detection service that is fed one bitmap at a time plus the image rectangle,
 * with events for enable and active changes.
 */
using System;
using Alsaren.DataManager.Render;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Interfaces
{
    public interface ICarotidDetectService
    {
        event EventHandler ActiveChanged;
        event EventHandler EnableChanged;

        bool IsEnable { get; }
        bool IsRunning { get; set; }

        void PushOneImage(BitmapInfo bitmapInfo);
        void UpdateImageRect(IntRect imageRect);
    }
}
