/*
 * Samples this process's memory and CPU, plus the total CPU, each time Pump is called. It rates
 * them Healthy, Warning or Alarm against configurable ratios and keeps the latest values for
 * AlarmInfo. PostInitialize must run before Pump, because it loads the thresholds and the total
 * physical memory and core count that Pump divides by. The performance counters are created once
 * in the constructor; if that fails, Pump updates only memory.
 */
namespace Alsaren.Services.SystemServices
{
    using System.Diagnostics;
    using System.Text;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Interfaces;

    using Alsaren.Infrastructure.UtilityService;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.DataManager.Memory;

    public class DiagnosticServiceImpl : IDiagnosticService, IPostInitialize
    {
        public string AlarmInfo
        {
            get
            {
                StringBuilder message = new StringBuilder();
                // CPU values are stored as 0-1 ratios, so they are scaled to percent for display.
                message.AppendFormat("Process CPU: {0:F2}%\r\n", _processCpu * 100);
                message.AppendFormat("Overall   CPU:  {0:F2}%\r\n", _systemCpu * 100);
                message.AppendFormat("Process Mem: {0:F2} MB", _processMemoryAsMb);
                return message.ToString();
            }
        }

        public DiagnosticStatus Cpu { get; private set; }

        public DiagnosticStatus Memory { get; private set; }

        public DiagnosticServiceImpl()
        {
            Process currentProcess = Process.GetCurrentProcess();
            try
            {
                // If either counter cannot be created, the error is logged and Pump skips the CPU
                // part, leaving Cpu unchanged.
                _systemCpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                _processCpuCounter = new PerformanceCounter("Process", "% Processor Time",
                    currentProcess.ProcessName);
            }
            catch (System.Exception)
            {
                Logger.WriteLineError("DiagnosticService - Performance counter is not supported");
            }
        }

        public PerformanceInfo Pump()
        {
            PerformanceInfo performanceInfo;
            performanceInfo = new PerformanceInfo();

            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                // Private bytes converted to MB: 524,288,000 bytes give 500 MB.
                _processMemoryAsMb = ((double) currentProcess.PrivateMemorySize64)/BytesPerM;
                performanceInfo.MemoryInM = _processMemoryAsMb;

                // Share of physical memory: 1,500 MB of 2,048 MB is 0.73, which is above the 0.7
                // default warning but below the 0.9 alarm. The comparisons are strict, so a ratio
                // equal to a threshold stays at the lower level.
                double ratio = _processMemoryAsMb/_systemMemory;
                if (ratio > _memoryAlarmThreshold)
                {
                    Memory = DiagnosticStatus.Alarm;
                }
                else if (ratio > _memoryWarningThreshold)
                {
                    Memory = DiagnosticStatus.Warning;
                }
                else
                {
                    Memory = DiagnosticStatus.Healthy;
                }

                if (_processCpuCounter != null && _systemCpuCounter != null)
                {
                    // The process counter sums over all cores, so it is divided by the core count:
                    // 200 on 4 cores gives 0.5. The _Total counter is already 0-100. NextValue
                    // works from the previous sample, so the first call after creation returns 0.
                    _processCpu = _processCpuCounter.NextValue()/_cores/100;
                    _systemCpu = _systemCpuCounter.NextValue()/100;
                    performanceInfo.CpuRatio = _systemCpu;

                    if (_systemCpu > _cpuAlarmThreshold)
                    {
                        Cpu = DiagnosticStatus.Alarm;
                    }
                    else if (_systemCpu > _cpuWarningThreshold)
                    {
                        Cpu = DiagnosticStatus.Warning;
                    }
                    else
                    {
                        Cpu = DiagnosticStatus.Healthy;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLineError("DiagnosticService.Pump error. ex:{0}", ex.Message);
                // On failure, CPU is marked Alarm and whatever was filled in before the failure is
                // returned.
                Cpu = DiagnosticStatus.Alarm;
            }

            return performanceInfo;
        }

        public void PostInitialize()
        {
            _memoryWarningThreshold = ResourceManager.GetValue<double>("SystemHealthy", "MemoryWarningThresHold", 0.7);
            _memoryAlarmThreshold = ResourceManager.GetValue<double>("SystemHealthy", "MemoryAlarmThresHold", 0.9);
            _cpuWarningThreshold = ResourceManager.GetValue<double>("SystemHealthy", "CpuWarningThresHold", 0.8);
            _cpuAlarmThreshold = ResourceManager.GetValue<double>("SystemHealthy", "CpuAlarmThresHold", 0.9);

            MEMORYSTATUSEX statex = NativeMemory.GlobalMemoryStatus();
            // Total physical bytes converted to MB, the divisor of the memory ratio in Pump.
            _systemMemory = statex.ullTotalPhys / BytesPerM;
            _cores = System.Environment.ProcessorCount;
        }

        private PerformanceCounter _systemCpuCounter;
        private PerformanceCounter _processCpuCounter;

        private double _processCpu;
        private double _systemCpu;
        private double _processMemoryAsMb;

        private double _memoryWarningThreshold;
        private double _memoryAlarmThreshold;
        private double _cpuWarningThreshold;
        private double _cpuAlarmThreshold;

        private double _systemMemory;
        private int _cores;

        private const double BytesPerM = 1024 * 1024;
    }
}
