/*
 * Samples system-wide CPU and committed-memory percentages once a second on background tasks and
 * hands each reading to a callback. Each monitor loops until its token source is cancelled. The
 * callbacks run on a thread-pool thread, not on the caller's thread.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.IUS;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace vCloud.Windows.Utilities
{
    public class SystemTestHelper : ISystemTestHelper
    {
        public void CPUMonitor(Action<float> cpuCallback, CancellationTokenSource tokenSource)
        {
            Task.Run(() => {
                // The "_Total" instance covers all processors. NextValue compares two samples, so
                // the first reading is typically 0.
                PerformanceCounter performanceCounter = new PerformanceCounter
               {
                   CategoryName = "Processor",
                   CounterName = "% Processor Time",
                   InstanceName = "_Total"
               };

               while (!tokenSource.IsCancellationRequested)
               {
                   try
                   {
                       var cpuValue = performanceCounter.NextValue();

                       cpuCallback?.Invoke(cpuValue);

                       // Cancelling during the delay throws; the catch logs it, and the loop test
                       // then ends the task. Other errors are logged and the loop carries on.
                       Task.Delay(1000, tokenSource.Token).GetAwaiter().GetResult();
                   }
                   catch (Exception ex)
                   {
                       Logger.WriteLineError(string.Format("CPU Monitor Error:{0}", ex));
                   }
               }
            }, tokenSource.Token);
        }

        public void MemoryMonitor(Action<float> memoryCallback, CancellationTokenSource tokenSource)
        {
            Task.Run(()=> {

                // This counter takes no instance name; its value is the share of the commit limit
                // in use.
                PerformanceCounter performanceCounter = new PerformanceCounter
                {
                    CategoryName = "Memory",
                    CounterName = "% Committed Bytes In Use"
                };

                while (!tokenSource.IsCancellationRequested)
                {
                    try
                    {
                        var memValue = performanceCounter.NextValue();

                        memoryCallback?.Invoke(memValue);

                        Task.Delay(1000, tokenSource.Token).GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError(string.Format("Memory Monitor Error:{0}", ex));
                    }
                }
            }, tokenSource.Token);

        }
    }
}
