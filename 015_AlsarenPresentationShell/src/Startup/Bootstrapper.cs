using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Dicom.Storage;
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Infrastructure.Services;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.BodyPatternModule;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.Dicom;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam.ReadId;
using Alsaren.Modules.FTP;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Modules.RemoteDiagnosis;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.SequenceModule;
using Alsaren.Modules.SimpleUIModule.View;
using Alsaren.Modules.StatusInfoModule;
using Alsaren.Modules.TouchPanelModule.Tutorials;
using Alsaren.Mode.Interfaces.Tutorials;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.BacklightConfig;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.Licensing;
using Alsaren.Services.SystemServices.ManagedNetwork;
using Alsaren.Services.SystemServices.NetworkPrinter;
using UtilityService;

namespace Alsaren.Presentation.Shell.Startup
{
    /// <summary>
    /// The workstation's start up to its windows: the settings of ..\etc\Setup, the service
    /// registry, the licence check, each part's services registered under their interfaces, then
    /// their PostInitialize. The App hands in the services whose classes hold WPF (or printing)
    /// types; the rest are listed by Services.
    /// </summary>
    public class Bootstrapper
    {
        private readonly string _rootPath;
        private ResourceManagerImpl _resourceManager;
        private ProductManagerImpl _licenseManager;
        private bool _productValid;

        public Bootstrapper(string rootPath)
        {
            _rootPath = rootPath;
        }

        /// <summary>
        /// False when the product's licence was refused at start (no dongle, or a dongle that
        /// fails), or while the machine's trial has run out.
        /// </summary>
        public bool LicenceValid
        {
            get { return _productValid && !_licenseManager.MachineTrialExpired; }
        }

        /// <summary>
        /// The storage of the raw-data, DICOM and picture images (the acquisition engine's stand-in); the main window
        /// gives it the source it captures from.
        /// </summary>
        public SnapshotImageStorage ImageStorage { get; private set; }

        /// <summary>
        /// Reads the settings, checks the licence, then registers the WPF services and the others.
        /// The licence is checked before any service is made, so that the services read the
        /// product's own settings.
        /// </summary>
        public void Start(IEnumerable<ServiceRegistration> wpfServices)
        {
            InitializeResources();
            _licenseManager = new ProductManagerImpl(_resourceManager, _rootPath);
            _productValid = _licenseManager.ValidateProduct();

            ImageStorage = new SnapshotImageStorage();
            ImageStorageFactory.RegisterImageStorage(VrdImageType.Instance, ImageStorage);
            ImageTypes.AddType(DicomImageType.Instance);
            ImageStorageFactory.RegisterImageStorage(DicomImageType.Instance, ImageStorage);
            foreach (var picture in new[] { PictureImageType.Png, PictureImageType.Jpeg, PictureImageType.Bmp })
            {
                ImageTypes.AddType(picture);
                ImageStorageFactory.RegisterImageStorage(picture, ImageStorage);
            }
            ImageTypes.AddType(AviImageType.Instance);
            ImageTypes.AddType(ReportDocumentImageType.Instance);
            RegisterStorers();
            ModeMeta.CreateModeHandle = ModeFactory.Create;

            Register(wpfServices);
            Register(Services());
            SimpleUiHelper.InitializeSimpleUiProbeService(ServiceManager.Instance, ServiceManager.Instance.GetService<IProbeManager>());
            AdornerConfiguration.LoadConfiguration();
        }

        /// <summary>
        /// The second step of every registered service, once all are registered.
        /// </summary>
        public void PostInitialize()
        {
            ((ServiceManagerImpl)ServiceManager.Instance).PostInitialize();
        }

        private void InitializeResources()
        {
            ServiceManager.AssignRootPath(_rootPath);
            _resourceManager = new ResourceManagerImpl(_rootPath);
            ResourceManager.Initialize(_resourceManager);
            ServiceManager.SetServiceManager(new ServiceManagerImpl());
            ServiceManager.InitializeOsImageVersion();
        }

        /// <summary>
        /// The services whose classes hold no WPF type, in the order they are made.
        /// </summary>
        public IList<ServiceRegistration> Services()
        {
            return new List<ServiceRegistration>
            {
                new ServiceRegistration(() => TaskManagerFactory.Instance, typeof(ITaskManagerFactory)),
                new ServiceRegistration(() => TaskManagerFactory.Instance.GetTaskManager("ServiceTaskManager"), typeof(ITaskManager)),
                new ServiceRegistration(() => new StatusInfoDisplayImpl(), typeof(IStatusInfoDisplay)),
                new ServiceRegistration(() => _licenseManager, typeof(ILicenseManager), typeof(IPathManager)),
                new ServiceRegistration(() => new SystemSettingManagerImpl(), typeof(ISystemSettingManager), typeof(ISystemSettingValues), typeof(ITendManager)),
                new ServiceRegistration(() => new PowerSavingImpl(), typeof(IPowerSaving)),
                new ServiceRegistration(() => new DiagnosticServiceImpl(), typeof(IDiagnosticService)),
                new ServiceRegistration(() => new NetworkManagerImpl(), typeof(INetworkManager)),
                new ServiceRegistration(() => new NetworkPrinterManagerImpl(), typeof(INetworkPrinterManager)),
                new ServiceRegistration(() => new MsMonitorSettingsServiceImpl(), typeof(IMonitorSettingsService)),
                new ServiceRegistration(CreateProbeManager, typeof(IProbeManager)),
                new ServiceRegistration(() => new ProbeServiceImpl(ServiceManager.Instance.GetService<IProbeManager>()), typeof(IProbeService)),
                new ServiceRegistration(() => new ParametersServiceImpl(ServiceManager.Instance.GetService<IProbeManager>()), typeof(IParametersService)),
                new ServiceRegistration(() => new RenderServiceImpl(new CrossRegionPointConverter()), typeof(IRenderService)),
                new ServiceRegistration(() => new RunningExamImpl(), typeof(IRunningExam)),
                new ServiceRegistration(() => new LastReplayedScanManager(), typeof(ILastReplayedScanManager)),
                new ServiceRegistration(() => new ExtraRunningExamImpl(), typeof(IExtraRunningExam)),
                new ServiceRegistration(() => new ReadIdExtraRunningExamImp(), typeof(IReadIdExtraRunningExam)),
                new ServiceRegistration(() => new IdGeneratorService(), typeof(IIdGeneratorService)),
                new ServiceRegistration(() => new RdService(), typeof(IRemoteDiagnosisService)),
                new ServiceRegistration(() => new FtpServiceImpl(), typeof(IFtpService)),
                new ServiceRegistration(() => new PrintServiceImpl(), typeof(IPrintService)),
                new ServiceRegistration(() => new PatientManagerImpl(), typeof(IPatientManager)),
                new ServiceRegistration(() => new ArchiveServiceImpl(), typeof(IArchiveService)),
                new ServiceRegistration(() => new SequenceManagerImpl(), typeof(ISequenceManager)),
                new ServiceRegistration(() => new MeasureServiceImpl(), typeof(IMeasureService)),
                new ServiceRegistration(() => new CommentManagerImpl(), typeof(ICommentManager)),
                new ServiceRegistration(() => new TutorialsServiceImpl(), typeof(ITutorialsService)),
            };
        }

        /// <summary>
        /// The probe manager over the product's factory folder (the modes' parameter definitions),
        /// with the product's probes and applications, its probe ports and the live visual.
        /// </summary>
        private static object CreateProbeManager()
        {
            SimpleUiHelper.InitializeSimpleUiService(ServiceManager.Instance);
            var probeManager = new ProbeManager(ServiceManager.FactoryDefaultPath);
            probeManager.Initialize();
            return probeManager;
        }

        /// <summary>
        /// Where the store keys store to (the print module's storers).
        /// </summary>
        private static void RegisterStorers()
        {
            StorerFactory.RegisterStorerProvider(StoreDestinationEnum.HDD, new ToHddStorer());
            StorerFactory.RegisterStorerProvider(StoreDestinationEnum.USB, new ToUsbStorer());
            StorerFactory.RegisterStorerProvider(StoreDestinationEnum.FileServer, new ToServerStorer());
            StorerFactory.RegisterStorerProvider(StoreDestinationEnum.FtpServer, new ToFtpStorer());
            StorerFactory.RegisterStorerProvider(StoreDestinationEnum.DICOMImageServer, new ToDicomServerStorer());
            StorerFactory.RegisterStorerProvider(StoreDestinationEnum.VCloudServer, new ToRdServerStorer());
        }

        private static void Register(IEnumerable<ServiceRegistration> registrations)
        {
            foreach (var registration in registrations)
            {
                var service = registration.Create();
                foreach (var serviceId in registration.ServiceIds)
                {
                    ServiceManager.Instance.RegisterService(serviceId, service);
                }
            }
        }
    }

    /// <summary>
    /// One service: how it is made and the interfaces it is found by.
    /// </summary>
    public class ServiceRegistration
    {
        public ServiceRegistration(Func<object> create, params Type[] serviceIds)
        {
            Create = create;
            ServiceIds = serviceIds;
        }

        public Func<object> Create { get; private set; }

        public Type[] ServiceIds { get; private set; }
    }
}
