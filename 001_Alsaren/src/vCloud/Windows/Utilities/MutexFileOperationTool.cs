/*
 * Runs an action while holding a named Mutex built from a file path. Callers on any thread or
 * process that pass the same path run their actions one at a time.
 */
using System;
using System.Threading;
using Alsaren.Infrastructure;

namespace vCloud.Windows.Utilities
{
    //工具类: 全局互斥件操作工具
    public class MutexFileOperationTool
    {
        public static MutexFileOperationTool Instance => _instance ?? (_instance = new MutexFileOperationTool());

        private static MutexFileOperationTool _instance;

        public MutexFileOperationTool()
        {
        }

        public string GetFilePathMutexKey(string filePath)
        {
            // The path's bytes in the system default encoding are Base64-encoded, so equal path
            // strings give the same mutex name while differently cased paths do not.
            return Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(filePath));
        }

        public void MutexExec(string filePath, Action action)
        {
            var mutexKey = GetFilePathMutexKey(filePath);
            MutexExec(mutexKey, action, false);
        }

        private void MutexExec(string mutexKey, Action action, bool recursive)
        {

            using (var mutex = new Mutex(false, mutexKey))
            {
                try
                {
                    mutex.WaitOne();
                    action.Invoke();
                }
                catch (AbandonedMutexException ex)
                {
                    // The first AbandonedMutexException is not logged, and the whole wait-and-run
                    // is repeated with recursive set. Only abandonments met on a repeat are
                    // logged.
                    if (recursive)
                    {
                        Logger.WriteLineError($"MutexExec error : {ex},mutexKey{mutexKey}");
                    }
                    MutexExec(mutexKey, action, true);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
