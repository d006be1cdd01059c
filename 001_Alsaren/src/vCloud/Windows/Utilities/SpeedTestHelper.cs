/*
 * Measures upload and download bandwidth by running iperf from iperf/iperf.exe and passing the
 * rate from each [SUM] output line to a callback. Both tests build an argument string and call
 * SpeedTest. SpeedTest blocks until iperf exits or a timeout two seconds past the test length runs
 * out.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using System.Diagnostics;
using System;
using Alsaren.IUS.Common.Log;
using System.IO;

namespace vCloud.Windows.Utilities
{
    public class SpeedTestHelper : ISpeedTestHelper
    {
        public void UploadTest(string address,int port,int interval ,Action<string> callback)
        {
            Logger.WriteLineInfo("Start Test Upload");
            // Runs an iperf client against the address with quotes removed, on the given port.
            // Rates are in Mbits, the test runs for interval seconds with five parallel streams,
            // and a report comes every second. The download test adds -R so the server sends.
            string args = string.Format("-c \"{0}\" -p {1} -f m -t {2} -w 256K -l 64K -P 5 -i 1", address?.Replace("\"", string.Empty), port, interval);
            SpeedTest(args, interval + 2, callback);
            Logger.WriteLineInfo("Finish Test Upload");
        }

        public void DownloadTest(string address,int port,int interval , Action<string> callback)
        {
            Logger.WriteLineInfo("Start Test Download");
            string args = string.Format("-c \"{0}\" -p {1} -f m -t {2} -w 256K -l 64K -P 5 -i 1 -R", address?.Replace("\"", string.Empty), port,interval);
            SpeedTest(args, interval + 2, callback);
            Logger.WriteLineInfo("Finish Test Download");
        }

        private void SpeedTest(string args, int timeOut, Action<string> callback)
        {
            // The path is relative to the current working directory. A missing file throws to the
            // caller, which then skips its Finish log line.
            if (!File.Exists("iperf/iperf.exe"))
            {
                throw new FileNotFoundException("can not find iperf.exe");
            }
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "iperf/iperf.exe",
                    Arguments = args,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                }
            };
            process.OutputDataReceived += (s, e) =>
            {
                try
                {
                    if (e.Data == null)
                    {
                        return;
                    }
                    Logger.WriteLineInfo(e.Data);
                    if (e.Data.StartsWith("[SUM]"))
                    {
                        var results = e.Data.Split(new string[] { "  " }, StringSplitOptions.RemoveEmptyEntries);
                        // Takes the first word of the last double-space-separated field. For
                        // example, "[SUM]   0.00-1.00   sec  11.2 MBytes  94.0 Mbits/sec" gives
                        // "94.0". The callback runs on the output-reading thread, once per
                        // matching line.
                        string r = results[results.Length - 1].Trim().Split(' ')[0];
                        callback?.Invoke(r);
                    }
                }
                catch(Exception ex)
                {
                    Logger.WriteLineError(string.Format("Receive Output data error:{0}", ex));
                }
            };
            process.Start();
            int processId = process.Id;
            process.BeginOutputReadLine();

            // With interval 10 the timeout is 12, so this waits 12000 ms before killing the
            // process.
            if (!process.WaitForExit(timeOut * 1000))
            {
                var process1 = Process.GetProcessById(processId);
                process1?.Kill();
            }
        }
    }
}
