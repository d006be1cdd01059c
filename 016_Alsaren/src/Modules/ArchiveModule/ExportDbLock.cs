using System.Threading;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// Written from its callers: one user of the export database at a time (an import window
    /// holds it while it reads a restored export).
    /// </summary>
    public static class ExportDbLock
    {
        private static readonly SemaphoreSlim Lock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Takes the lock, waiting at most the milliseconds given; false when another holds it.
        /// </summary>
        public static bool TryLock(int millisecondsTimeout)
        {
            return Lock.Wait(millisecondsTimeout);
        }

        public static void ReleaseLock()
        {
            Lock.Release();
        }
    }
}
