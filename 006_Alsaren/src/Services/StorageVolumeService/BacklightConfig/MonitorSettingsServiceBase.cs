/*
 * Base class for monitor settings services. The public calls SetBacklightValue, AutoAdjust,
 * Terminate and PostInitialize forward to protected hooks that subclasses implement. Events are
 * raised on the main dispatcher: directly when already on it, queued otherwise.
 * AfterPostInitialize, which a subclass calls once it is ready, initializes both monitors'
 * backlight and then syncs those values with MonitorBacklightHelper in one direction or the other.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace  Alsaren.Services.StorageVolumeService.BacklightConfig
{
    public abstract class MonitorSettingsServiceBase:IMonitorSettingsService,IPostInitialize
    {
        public event EventHandler Initialized;
        public event EventHandler<MonitorSettingsChangeEventArgs> MonitorSettingsChanged;
        
        /// <summary>
        /// Subclasses set this to report whether their hardware path can be used.
        /// </summary>
        public bool Available
        {
            get; 
            protected set;
        }

        protected abstract void InitializeBacklightValue(MonitorInfo monitor);

        /// <summary>
        /// Only a successful set is logged; a false result from the hook is returned without
        /// logging.
        /// </summary>
        public bool SetBacklightValue(MonitorInfo monitor, int value)
        {
            bool result = OnSetBacklightValue(monitor, value);
            if (result)
            {
                Logger.ForceWriteLine("Monitor {0} backlight set to {1} success", monitor.Name, value);
                return true;
            }
            return false;
        }

        public abstract bool SetGamma(MonitorInfo monitor, int gammxIndex);

        public abstract int GetGamma(MonitorInfo monitor);

        protected abstract bool OnSetBacklightValue(MonitorInfo monitor, int value);

        /// <summary>
        /// Returns false unless a subclass overrides OnAutoAdjust.
        /// </summary>
        public bool AutoAdjust(MonitorInfo monitor)
        {
            return OnAutoAdjust(monitor);
        }

        protected virtual bool OnAutoAdjust(MonitorInfo monitor)
        {
            return false;
        }

        public void Terminate()
        {
            OnTerminate();
        }

        protected virtual void OnTerminate()
        {
            Logger.WriteLineVerbose("Terminate  MonitorSettingsService");
        }


        public void PostInitialize()
        {
            OnPostInitialize();
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe on another
        /// thread cannot null it between the check and the call. Off the main thread the event is
        /// queued with BeginInvoke and runs after this method returns.
        /// </summary>
        protected void OnMonitorSettingsChanged(MonitorInfo monitor)
        {
            EventHandler<MonitorSettingsChangeEventArgs> handler = MonitorSettingsChanged;
            if (handler != null)
            {
                if (ServiceManager.MainDispatcher.CheckAccess())
                {
                    handler(this, new MonitorSettingsChangeEventArgs(monitor));
                }
                else
                {
                    ServiceManager.MainDispatcher.BeginInvoke(new Action(() => handler(this, new MonitorSettingsChangeEventArgs(monitor))));
                }
            }

        }

        /// <summary>
        /// Uses the same dispatch rule as OnMonitorSettingsChanged.
        /// </summary>
        protected void OnInitialized()
        {
            EventHandler handler = Initialized;
            if (handler != null)
            {
                if (ServiceManager.MainDispatcher.CheckAccess())
                {
                    handler(this, new EventArgs());
                }
                else
                {
                    ServiceManager.MainDispatcher.BeginInvoke(new Action(() => handler(this, new EventArgs())));
                }
            }
        }

        protected abstract void OnPostInitialize();

        /// <summary>
        /// When the helper HasValue, its values win and are copied into each monitor that exists
        /// and supports backlight. Otherwise each existing monitor's current value is copied into
        /// the helper, without checking IsSupportBacklight.
        /// </summary>
        protected void AfterPostInitialize()
        {
            Logger.ForceWriteLine("MonitorSettingService AfterPostInitialize:");
            // Runs before the sync below, so monitor values are initialized before they are copied
            // into the helper or overwritten from it.
            InitializeBacklightValue(MonitorConfiguration.PrimaryMonitor);
            InitializeBacklightValue(MonitorConfiguration.SecondaryMonitor);
            Logger.ForceWriteLine("\t{0} {1}", "PrimaryMonitor", MonitorConfiguration.PrimaryMonitor);
            Logger.ForceWriteLine("\t{0} {1}", "SecondaryMonitor", MonitorConfiguration.SecondaryMonitor);
            if (MonitorBacklightHelper.Instance.HasValue)
            {
                if (MonitorBacklightHelper.Instance.PrimaryMonitorBacklight != null)
                {
                    var value = MonitorBacklightHelper.Instance.PrimaryMonitorBacklight.CurrentValue;
                    if (MonitorConfiguration.PrimaryMonitor != null)
                    {
                        if (MonitorConfiguration.PrimaryMonitor.IsSupportBacklight)
                        {
                            MonitorConfiguration.PrimaryMonitor.BackLightValue.CurrentValue = value;
                        }
                    }
                }
                if (MonitorBacklightHelper.Instance.SecondaryMonitorBacklight != null)
                {
                    var value = MonitorBacklightHelper.Instance.SecondaryMonitorBacklight.CurrentValue;
                    if (MonitorConfiguration.SecondaryMonitor != null)
                    {
                        if (MonitorConfiguration.SecondaryMonitor.IsSupportBacklight)
                        {
                            MonitorConfiguration.SecondaryMonitor.BackLightValue.CurrentValue = value;
                        }
                    }
                }

            }
            else
            {
                if (MonitorBacklightHelper.Instance.PrimaryMonitorBacklight != null)
                {
                    if (MonitorConfiguration.PrimaryMonitor != null)
                    {
                        MonitorBacklightHelper.Instance.PrimaryMonitorBacklight.CurrentValue =
                            MonitorConfiguration.PrimaryMonitor.BackLightValue.CurrentValue;
                    }
                }

                if (MonitorBacklightHelper.Instance.SecondaryMonitorBacklight != null)
                {
                    if (MonitorConfiguration.SecondaryMonitor != null)
                    {
                        MonitorBacklightHelper.Instance.SecondaryMonitorBacklight.CurrentValue =
                            MonitorConfiguration.SecondaryMonitor.BackLightValue.CurrentValue;
                    }
                }

            }
        }
    }
}
