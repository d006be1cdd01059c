using System;
using System.Threading;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// Written from its callers (the touch panel's CBI page, which lifts the VRD store's limitation while a contrast
    /// mode is live): each breaker holds the limitation off until it is disposed. No VRD store here sets a limit of its
    /// own, so IsLimitationBroken is only kept.
    /// </summary>
    public static class VrdImageStorage
    {
        private static int _breakers;

        public static bool IsLimitationBroken
        {
            get { return _breakers > 0; }
        }

        public static IDisposable CreateLimitationBreaker()
        {
            return new LimitationBreaker();
        }

        private sealed class LimitationBreaker : IDisposable
        {
            private int _disposed;

            public LimitationBreaker()
            {
                Interlocked.Increment(ref _breakers);
            }

            public void Dispose()
            {
                if (Interlocked.Exchange(ref _disposed, 1) == 0)
                {
                    Interlocked.Decrement(ref _breakers);
                }
            }
        }
    }
}
