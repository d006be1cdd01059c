using System;
using System.IO;
using Alsaren.Devices.Sensor;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.DataAcq;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.Licensing;
using System.Windows.Threading;


namespace Alsaren.Modules.SystemSettingModule.ViewModels.Pages
{

    public class AboutSettingsViewModel : ListPageViewModel
    {
        /// <summary>
        /// Group keys are also the lookup keys used by the typed properties below, so each must
        /// match a group added in CreateParameters.
        /// </summary>
        public static string GroupKeyVersion = "Version";
        public static string GroupKeyAbout = "About";
        public static string GroupKeySensor = "Sensors";

        public static string ParameterKeySoftwareVersion = "SoftwareVersion";
        public static string ParameterKeyHardwareVersion = "HardwareVersion";
        public static string ParameterKeyProbeIpn = "ProbeIpn";
        public static string ParameterKeySystemVersion = "SystemVersion";
        public static string ParameterKeyLicense = "License";
        public static string ParameterKeyDongleId = "DongleId";
        public static string ParameterKeyCopyright = "Copyright";
        public static string ParameterSensor = "Sensors";

        /// <summary>
        /// Read once per InitializeParameters call; if the file is absent or unreadable the OS
        /// image shows "N/A".
        /// </summary>
        private const string OsImageFile = @"C:\Windows\ALSAREN WES version.txt";
        /// <summary>
        /// Each property casts an entry out of GroupViewModels by group key and parameter key, so
        /// it only works after CreateParameters has added that group.
        /// </summary>
        public SingleStringViewModel SoftwareVersion
        {
            get { return (SingleStringViewModel)GroupViewModels[GroupKeyVersion].Parameters[ParameterKeySoftwareVersion]; }
        }

        public SingleStringViewModel HardwareVersion
        {
            get { return (SingleStringViewModel)GroupViewModels[GroupKeyVersion].Parameters[ParameterKeyHardwareVersion]; }
        }

        public SingleStringViewModel ProbeIpn
        {
            get { return (SingleStringViewModel)GroupViewModels[GroupKeyVersion].Parameters[ParameterKeyProbeIpn]; }
        }

        public SingleStringViewModel DongleId
        {
            get { return (SingleStringViewModel)GroupViewModels[GroupKeyVersion].Parameters[ParameterKeyDongleId]; }
        }

        public SingleStringViewModel SystemVersion
        {
            get { return (SingleStringViewModel)GroupViewModels[GroupKeyVersion].Parameters[ParameterKeySystemVersion]; }
        }


        public SingleStringViewModel License
        {
            get { return (SingleStringViewModel)GroupViewModels[GroupKeyAbout].Parameters[ParameterKeyLicense]; }
        }

        public SingleStringViewModel Copyright
        {
            get { return (SingleStringViewModel)GroupViewModels[GroupKeyAbout].Parameters[ParameterKeyCopyright]; }
        }
        
        /// <summary>
        /// The Sensors group exists only when the FactoryDebug TemperatureSensor flag is 1, and
        /// this property is only read from the timer tick, which exists under the same condition.
        /// </summary>
        public SingleStringViewModel Temperature
        {
            get { return (SingleStringViewModel)GroupViewModels[GroupKeySensor].Parameters[ParameterSensor]; }
        }

        /// <summary>
        /// Stays null unless the sensor flag is on; OnIsActiveChanged checks for null before
        /// starting or stopping it.
        /// </summary>
        DispatcherTimer _sensorReaderTimer;

        public AboutSettingsViewModel(string description, SystemSettingWindowViewModel parent)
            : base(description, parent)
        {
            CreateParameters();
        }

        /// <summary>
        /// Refreshes every sensor and writes one line per available sensor, e.g. a fan reading 1200
        /// gives "Fan, &lt;name&gt;,value 1200"; unavailable sensors are skipped, and with none
        /// available the shown value becomes an empty string.
        /// </summary>
        void SensorReaderTimerOnTick(object sender, EventArgs eventArgs)
        {
            IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

            System.Text.StringBuilder sb=new System.Text.StringBuilder();
            foreach (ISensor sensor in deviceManager.Sensors)
            {
                sensor.Refresh();
                if (sensor.IsAvailible)
                {
                    sb.AppendLine(string.Format("{0}, {1},value {2}", GetSensorTypeString(sensor.AlsarenSensorType), sensor.Name, sensor.Value));
                }
                
            }

            Temperature.UpdateValue(sb.ToString(), 0);
        }

        /// <summary>
        /// Maps the four known sensor types to labels; any other type yields an empty string, so
        /// its line starts with ", ".
        /// </summary>
        private string GetSensorTypeString(AlsarenSensorTypeEnum type)
        {
            switch (type)
            {
                    case AlsarenSensorTypeEnum.VSENS01typVoltage:
                        return "Voltage";
                    case AlsarenSensorTypeEnum.VSENS02typClock:
                        return "Clock";
                    case AlsarenSensorTypeEnum.VSENS03typTemperature:
                        return "Temperature";
                    case AlsarenSensorTypeEnum.VSENS04typFan:
                        return "Fan";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Every field is disabled and display-only, so there is nothing to write and saving
        /// reports success.
        /// </summary>
        public override bool Save()
        {
            return true;
        }

        /// <summary>
        /// Always reports no change, so this page never signals unsaved edits.
        /// </summary>
        public override bool CheckValueIfChanged()
        {
            return false;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (_sensorReaderTimer != null)
            {
                if (IsActive)
                {
                    _sensorReaderTimer.Start();
                    // Reads the sensors at once so the page does not sit empty for one full
                    // interval before the first tick.
                    SensorReaderTimerOnTick(null, null);
                }
                else
                {
                    _sensorReaderTimer.Stop();
                }
            }
        }
        #region Helper methods

        /// <summary>
        /// Create groups and parameters and add them to group view models.
        /// </summary>
        protected sealed override void CreateParameters()
        {
            // All entries are created disabled so the user cannot edit them; this group backs the
            // five typed properties that use GroupKeyVersion.
            GroupViewModels.Add(new FakeGroupViewModel(GroupKeyVersion)
            {
                Parameters =
                    new NamedList<NamedViewModelBase>
                        {
                            new SingleStringViewModel(ParameterKeySoftwareVersion, 1024, false) {IsEnabled = false},
                            new SingleStringViewModel(ParameterKeyHardwareVersion, 1024, false) {IsEnabled = false},
                            new SingleStringViewModel(ParameterKeyProbeIpn, 1024, false) {IsEnabled = false},
                            new SingleStringViewModel(ParameterKeyDongleId, 1024, false) {IsEnabled = false},
                            new SingleStringViewModel(ParameterKeySystemVersion, 1024, false) {IsEnabled = false},
                        }
            });

            GroupViewModels.Add(new FakeGroupViewModel(GroupKeyAbout)
            {
                Parameters =
                    new NamedList<NamedViewModelBase>
                        {
                            new SingleStringViewModel(ParameterKeyLicense, 1024, false) {IsEnabled = false},
                            new SingleStringViewModel(ParameterKeyCopyright, 1024, false) {IsEnabled = false}
                        }
            });
            
            // The default of 0 means the sensor group and timer are left out unless the setting is
            // present and equal to 1.
            if(ResourceManager.GetValue<int>("FactoryDebug", "TemperatureSensor", 0) == 1)
            {
                GroupViewModels.Add(new FakeGroupViewModel(GroupKeySensor)
                {
                    Parameters =
                        new NamedList<NamedViewModelBase>
                            {
                                new SingleStringViewModel(ParameterSensor, 1024, false) {IsEnabled = false},
                            }
                });

                // The interval comes from DiagnosticService TemperatureSensorTimer in milliseconds
                // (default 1000); the timer is only created here, and OnIsActiveChanged starts it.
                _sensorReaderTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(ResourceManager.GetValue<int>("DiagnosticService", "TemperatureSensorTimer", 1000))};
                _sensorReaderTimer.Tick += SensorReaderTimerOnTick;
            }
            // Must run after all groups are added, because it writes values through the typed
            // properties.
            InitializeParameters();

        }

        /// <summary>
        /// Builds every displayed string from current settings and services; it also subscribes to
        /// probe slot events and fills the probe text immediately.
        /// </summary>
        public override void InitializeParameters()
        {
            string softwareRevision = ServiceManager.AppSettings("Revision", "*.*");
            string softwareBuildNumber = ServiceManager.AppSettings("BuildNumber", "*");

            string productFamily = ResourceManager.AppSettings("Product", "AlsarenProduct", "Unknown");
            string regionId = ResourceManager.AppSettings("Product", "AlsarenProductId", "Unknown");
            string markeId = ResourceManager.GetValue<string>("Product", "MarketId", "Unknown");

            var licenseMan = ServiceManager.Instance.GetService<ILicenseManager>();

            // The build number is shown only in demo mode, which also covers a missing or empty
            // dongle id.
            bool isDemoMode = licenseMan.DemoMode || string.IsNullOrEmpty(licenseMan.DongleId);

            string fullRev;

            if (isDemoMode) {

                // E.g. revision "3.2", region "A", market "B", family "X" and build "57" give
                // "3.2.AB-(X), build:57"; outside demo mode the same values give "3.2.AB-(X)".
                fullRev = string.Format("{0}.{1}{2}-({3}), build:{4}", softwareRevision, regionId, markeId, productFamily, softwareBuildNumber);

            } else {

             fullRev = string.Format("{0}.{1}{2}-({3})", softwareRevision, regionId, markeId, productFamily);
            }
            

            SoftwareVersion.UpdateValue(fullRev);

            IProbeManager prbMan = ServiceManager.Instance.GetService<IProbeManager>();
            ScanController ctrl = null;
            if (prbMan != null)
            {
                // With no probe manager, ctrl stays null and the board revision stays "N/A".
                ctrl = (ScanController)prbMan.ScannController;
            }

            string hardRev = "N/A";

            if (ctrl != null)
            {
                // If the stored parameter is not a string, `as` yields null and the concatenation
                // below then leaves only the keyboard text.
                hardRev = ctrl.GetParameter(Alsaren.DataManager.Infrastructure.RecordParams.HwBoardRevision, 0) as string;
            }

            string kbRev = "N/A";
            kbRev = ResourceManager.GetValue<string>("HardKeyboardDevice", "Revision", kbRev);
            string kbInfo = string.Format("KBD \t:  {0}", kbRev);
            hardRev += kbInfo;

            // ModelType defaults to the FactoryDebug HardwareRevision byte (default 0), and the
            // dongle's hardware revision replaces it when ReadDongle is "1", which is also the
            // default.
            string revR = string.Format("ModelType \t:  {0}", ResourceManager.GetValue<byte>("FactoryDebug", "HardwareRevision", 0));
            if (ResourceManager.AppSettings("FactoryDebug", "ReadDongle", "1") == "1")
            {
                revR = string.Format("ModelType \t:  {0}", licenseMan.DongleHardWareRevision);

            }
            // "-[11]" is appended only when no system HQ resource suffix is set, the
            // SpecifiedSystemHQResource feature is on, and a product-specific suffix is set.
            if (ResourceManager.GetValue<string>("Product-GeneralSpecification", "SystemHQResSurfix", string.Empty) == string.Empty
                && ResourceManager.AppSettings("Product-OptionalFeatures", "SpecifiedSystemHQResource", "0") == "1"
                && ResourceManager.GetValue<string>("Product-GeneralSpecification", "ProductSpecifiedResSurfix", string.Empty) != string.Empty)
            {

                revR += string.Format("-[11]");

            }
            // The hardware text ends up as two lines: the board revision followed by the KBD
            // entry, then the ModelType entry.
            hardRev += string.Format("\n{0}", revR);

            HardwareVersion.UpdateValue(hardRev);

            string revImg = "N/A";

            // The whole file is read, trailing CR/LF is trimmed, and any read error is swallowed
            // so the value stays "N/A".
            if (File.Exists(OsImageFile))
            {
                try
                {
                    using (StreamReader streamR = new StreamReader(OsImageFile))
                    {
                        revImg = streamR.ReadToEnd();
                        revImg = revImg.TrimEnd('\r', '\n');
                    }


                }
                catch
                {
                }
            }

            string imageInfo = string.Format("OS Image: {0}", revImg);

            SystemVersion.UpdateValue(imageInfo);

            var licenseManager = ServiceManager.Instance.GetService<ILicenseManager>();
            // The dongle id is shown as the license manager reports it, so it may be empty in demo
            // mode.
            DongleId.UpdateValue(licenseManager.DongleId);

            // License text starts from the stored setting and is replaced by an expiry line only
            // when a machine trial license exists with a non-zero ValidPeriod.
            var p = SystemSettingManager.Parameters.TryGetItem(ParameterKeyLicense);
            string licenseStr = p.GetAsString();

            bool isTrialLicense;
            var licType = licenseMan.GetMachineTrialLicense(out isTrialLicense);

            if (licType != null)
            {
                if (licType.ValidPeriod != 0)
                {
                    // The end date comes from TrialLicence.To applied to the start date and
                    // period, formatted as yyyy-MM-dd.
                    string licdate = string.Format("License valid to {0}", TrialLicence.To(licType.StartDateTime,licType.ValidPeriod).ToString("yyyy-MM-dd"));
                    licenseStr = licdate;
                }
            }
            License.UpdateValue(licenseStr);

            p = SystemSettingManager.Parameters.TryGetItem(ParameterKeyCopyright);
            Copyright.UpdateValue(p.GetAsString().Translate());

            if (prbMan != null)
            {

                foreach (IProbeSlot slot in prbMan.ProbeSlots)
                {
                    // Each slot change rebuilds the complete probe text, not just the slot that
                    // changed.
                    slot.ProbeStateChanged += OnProbeStateChanged;
                }

                // Fills the probe text once now, since no slot event may fire before the page is
                // shown.
                OnProbeStateChanged(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lists every slot on its own line; for example, probe P with IPN 42 in the first slot and
        /// an empty second slot give "P \t\t:  42\r\n--". A slot counts as empty when its name
        /// contains "No Probe".
        /// </summary>
        void OnProbeStateChanged(object sender, EventArgs e)
        {

            string str = string.Empty;
            IProbeManager prbMan = ServiceManager.Instance.GetService<IProbeManager>();
            foreach (IProbeSlot slot in prbMan.ProbeSlots)
            {
                if (slot.ProbeName.Contains("No Probe"))
                {
                    str = str + "--\r\n";
                    continue;
                }
                str = str + slot.ProbeName.Translate() + " \t\t:  " + slot.ProbeIpn + "\r\n";

            }

            // Removes the trailing line break so the last slot does not leave a blank line.
            str = str.TrimEnd('\r', '\n');

            ProbeIpn.UpdateValue(str);

        }

        #endregion

    }
}
