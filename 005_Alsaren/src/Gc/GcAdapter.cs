/*
 * Routes the static System.GC calls through one shared instance, so a single flag can switch them
 * all off. Each method forwards to the matching GC method only while IsManualGc is true. When the
 * flag is false, actions do nothing, the waits return Canceled and CollectionCount returns 0. The
 * flag starts true and can be changed at any time through its public setter. Registering and
 * cancelling full-GC notification swallow any exception; the other forwarded calls let exceptions
 * through.
 */
using System;

namespace Alsaren.Gc
{
    public class GcAdapter : IGcAdapter
    {
        
        /// <summary>
        /// Created on the first read of Instance and kept from then on; the constructor is private,
        /// so Instance is the only way to obtain one.
        /// </summary>
        private static GcAdapter _instance;
        
        /// <summary>
        /// Read at the start of every call, so flipping it takes effect on the next call, including
        /// for a thread about to wait.
        /// </summary>
        public bool IsManualGc { get; set; }

        public static GcAdapter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GcAdapter();
                }

                return _instance;
            }
        }
        

        private GcAdapter()
        {
            IsManualGc = true;
        }

        public void SuppressFinalize(object obj)
        {
            if(IsManualGc)
                GC.SuppressFinalize(obj);
        }

        public void RegisterForFullGCNotification(int maxGenerationThreshold, int largeObjectHeapThreshold)
        {
            if (IsManualGc)
            {
                // Any failure is discarded, so the caller gets no sign that registration did not
                // happen.
                try
                {
                    GC.RegisterForFullGCNotification(maxGenerationThreshold, largeObjectHeapThreshold);
                }
                catch (Exception)
                {
                }
            }
        }

        public GCNotificationStatus WaitForFullGCApproach()
        {
            if (IsManualGc)
            {
                return GC.WaitForFullGCApproach();
            }

            // When disabled, this returns Canceled at once instead of blocking, so a loop waiting
            // for a full GC ends rather than hanging.
            return GCNotificationStatus.Canceled;
        }

        public GCNotificationStatus WaitForFullGCComplete()
        {
            if (IsManualGc)
            {
                return GC.WaitForFullGCComplete();
            }

            return GCNotificationStatus.Canceled;
        }

        public void WaitForPendingFinalizers()
        {
            if (IsManualGc)
                GC.WaitForPendingFinalizers();
        }

        public int CollectionCount(int generation)
        {
            if (IsManualGc)
                return GC.CollectionCount(generation);

            // Returning 0 while disabled means callers that compare counts before and after see no
            // collections.
            return 0;
        }

        public void Collect()
        {
            if (IsManualGc)
                GC.Collect();
        }

        public void Collect(int generation)
        {
            if (IsManualGc)
                GC.Collect(generation);
        }

        public void CancelFullGCNotification()
        {
            if (IsManualGc)
            {
                try
                {
                    GC.CancelFullGCNotification();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Not wrapped in try/catch, so ending a no-GC region that was never started still throws
        /// from GC.EndNoGCRegion.
        /// </summary>
        public void EndNoGCRegion()
        {
            if (IsManualGc)
                GC.EndNoGCRegion();
        }
    }
}
