/*
 * Declares an interface whose method names and parameters match static members of System.GC, plus
 * a settable IsManualGc flag. The two wait methods return the framework's GCNotificationStatus, so
 * callers can branch on its outcome values.
 */
using System;

namespace Alsaren.Gc
{

    public interface IGcAdapter
    {
        bool IsManualGc { get; set; }

        void SuppressFinalize(object obj);
        void RegisterForFullGCNotification(int maxGenerationThreshold, int largeObjectHeapThreshold);
        GCNotificationStatus WaitForFullGCApproach();
        GCNotificationStatus WaitForFullGCComplete();
        void WaitForPendingFinalizers();
        int CollectionCount(int generation);
        void Collect();
        void Collect(int generation);
        void CancelFullGCNotification();
        void EndNoGCRegion();
    }
}
