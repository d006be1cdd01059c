/*
 * Implements monitor settings over MCCS. OnPostInitialize marks the service unavailable and starts
 * a background query on the DisplayConfig task manager. When the query finishes, the service
 * becomes available, raises Initialized, runs the base backlight sync, and then closes the task
 * manager on the main dispatcher. Until then, every hardware call returns false or does nothing.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.StorageVolumeService.Mccs;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Services.StorageVolumeService.BacklightConfig
{
    public class MsMonitorSettingsServiceImpl:MonitorSettingsServiceBase
    {
        private readonly MccsUtility _mccsUtility = new MccsUtility();
        private const string QueryTaskManagerName = "DisplayConfig";
        private void OnQueryComplete(UtilityService.TaskProxy proxy)
        {
            Logger.WriteLineInfo("Query Mccs info complete");
            // Must be set before AfterPostInitialize, because InitializeBacklightValue does
            // nothing while Available is false.
            Available = true;
            OnInitialized();
            AfterPostInitialize();
            // Closing the task manager is queued on the main dispatcher rather than done inside
            // the completion callback.
            ServiceManager.MainDispatcher.BeginInvoke((Action)CloseTaskManager);
        }
        private void CloseTaskManager()
        {
            UtilityService.TaskManagerFactory.Instance.CloseTaskManager(QueryTaskManagerName, false);
        }
        protected override bool OnAutoAdjust(MonitorInfo monitor)
        {
            if (Available && monitor != null)
            {
                return _mccsUtility.AutoAdjst(monitor);
            }
            return false;
        }

        protected override void OnPostInitialize()
        {
            Available = false;

                // OnQueryMccsInfo runs as the task body, and OnQueryComplete runs when the task
                // ends.
                var queryManager = UtilityService.TaskManagerFactory.Instance.GetTaskManager(QueryTaskManagerName);
                queryManager.StartNewTaskProxy("QueryMccsInfo", OnQueryMccsInfo, OnQueryComplete);

        }

        private void OnQueryMccsInfo(UtilityService.TaskProxy proxy)
        {
            Logger.WriteLineInfo("Query Mccs info init");
            _mccsUtility.QueryMccsInfo(false);
        }

        protected override void InitializeBacklightValue(MonitorInfo monitor)
        {
            if (Available && monitor != null)
            {
                _mccsUtility.InitializeBacklightValue(monitor);
            }
        }

        protected override bool OnSetBacklightValue(MonitorInfo monitor, int value)
        {
            if (monitor == null || !monitor.IsSupportBacklight ||!Available)
            {
                return false;
            }
            // When FactoryDebug/ReadDongle is anything other than 1, with 1 as the fallback, the
            // hardware call is skipped and success is reported. The change event is raised on both
            // success and failure.
            int readBackLight = ResourceManager.GetValue("FactoryDebug", "ReadDongle",1);
            if (readBackLight != 1 || _mccsUtility.SetBacklightValue(monitor, value))
            {
                OnMonitorSettingsChanged(monitor);
                return true;
            }
            OnMonitorSettingsChanged(monitor);
            return false;
        }

        public override bool SetGamma(MonitorInfo monitor, int gammxIndex)
        {
            if (monitor == null || !monitor.IsSupportGamma ||  !Available)
            {
                return false;
            }
            else if (_mccsUtility.SetGama(monitor, gammxIndex))
            {
                OnMonitorSettingsChanged(monitor);
                return true;
            }
            OnMonitorSettingsChanged(monitor);
            return false;
        }

        public override int GetGamma(MonitorInfo monitor)
        {
            // Gamma cannot be read through this service; every call throws.
            throw new NotSupportedException();
        }
    }
}
