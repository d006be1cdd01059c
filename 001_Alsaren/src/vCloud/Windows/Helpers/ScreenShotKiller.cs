/*
 * Polls running processes on a background task and terminates any whose name contains one of the
 * keyword strings; the static constructor fills that list with a single entry. StartMonitor starts
 * one loop that waits MonitorLoopCheck milliseconds on _monitorEvent, scans when the wait times
 * out and exits when Stop sets the event. The first scan therefore runs one interval after
 * starting. The _isStarted flag and the event are the state shared between StartMonitor and Stop.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Helpers
{
    public class ScreenShotKiller
    {
        #region 字段

        /// <summary>
        /// 关键字 防止录屏和截图工具
        /// </summary>
        public static string[] keyword;

        /// <summary>
        /// 轮序检查间隔 milliseconds
        /// </summary>
        private static int MonitorLoopCheck = 1000;

        /// <summary>
        /// is started flag
        /// </summary>
        private static bool _isStarted = false;

        /// <summary>
        /// wait and log out event
        /// </summary>
        private static AutoResetEvent _monitorEvent = new AutoResetEvent(false);

        #endregion

        #region 构造函数

        static ScreenShotKiller()
        {
            Awake();
        }

        private static void Awake()
        {
            keyword = new string[] { "录猎" };
        }

        #endregion

        #region API impl
        /// <summary>
        /// 开始检查截屏和录屏工具
        /// </summary>
        public static void StartMonitor()
        {
            if (keyword.Length == 0) { return; }
            // Reset clears an earlier Stop signal so the new loop runs. A call made while already
            // started starts no further polling task.
            if (_isStarted) { return; }
            _isStarted = true;
            _monitorEvent.Reset();
		
			Task.Run(() =>
			{
				// WaitOne returns false on timeout, which runs a scan, and true once Stop has
				// signalled, which ends the loop; the AutoResetEvent then resets itself.
				while (!_monitorEvent.WaitOne(MonitorLoopCheck))
				{
					MonitorWindows();
				}
			});
        }
        /// <summary>
        /// 停止检查截屏和录屏工具
        /// </summary>
        public static void Stop()
        {
            _isStarted = false;            
            _monitorEvent.Set();
        }

        private static void MonitorWindows()
        {
            try
            {
           
                var marr=Process.GetProcesses();
               
			   for (int i = 0; i < marr.Length; i++)
                {
                    for (int j = 0; j < keyword.Length; j++)
                    {
                        // The keyword match is case-sensitive, while the servicehub exclusion
                        // compares the lowercased name, so servicehub in any capitalisation is
                        // skipped.
                        if (marr[i].ProcessName.Contains(keyword[j]))
                        {
                            if (marr[i].ProcessName.ToLower().Contains("servicehub"))
                            {
                                continue;
                            }

                            try
                            {
                                // HasExited is checked first so a process that ended after
                                // GetProcesses took its snapshot is skipped. If Kill throws, the
                                // catch logs and tries once more, and a second failure goes to the
                                // outer catch, which ends this scan.
                                if (!marr[i].HasExited)
                                {
                                    marr[i].Kill();
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLineError($@"Error happened while monitor inlegal process{ex}");
                                Logger.WriteLineInfo("Kill" + marr[i].ProcessName + " again");
                                marr[i].Kill();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"Error happened while monitor inlegal process {ex}");
            }
        }
        #endregion

    }
}
