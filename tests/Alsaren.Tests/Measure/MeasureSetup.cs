/*
 * Builds the measure service over the shipped settings. Services are registered in a set order:
 * task manager factory, path manager, render service, then an initialized probe manager, and last
 * the measure service, so its collaborators are already registered when it is created. Tests load
 * the ABD application on probe C5-2 through LoadApplication. They pick an item (and, if given, its
 * method) with Item, then feed it points built by Point on the first visual area of the live
 * image. Dispose releases the shipped system settings before the model settings.
 */
using System;
using System.Linq;
using Alsaren.DataTypes;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.RenderModule;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.Licensing;
using Alsaren.Tests.Models;
using Alsaren.Tests.SystemServices;
using UtilityService;

namespace Alsaren.Tests.Measure
{
    /// <summary>
    /// The measure service as the start makes it (system settings, the licence manager as the path manager, the probe
    /// manager, render service) over the shipped settings, and an image area of the probe manager's live visual the
    /// points are placed on (in cm). Not the whole start: see MeasureItemsCollection.
    /// </summary>
    internal sealed class MeasureSetup : IDisposable
    {
        public MeasureSetup()
        {
            Settings = new ModelSettings();
            // The shipped system settings are built over the model settings created just above, so
            // they must come second.
            SystemSettings = new ShippedSettings(Settings);
            Settings.Services.RegisterService(typeof(ITaskManagerFactory), TaskManagerFactory.Instance);
            Settings.Services.RegisterService(typeof(IPathManager), new ProductManagerImpl((ResourceManagerImpl)ResourceManager.Manager, ServiceManager.RootPath));
            Settings.Services.RegisterService(typeof(IRenderService), new RenderServiceImpl(null));
            var probeManager = new ProbeManager(ServiceManager.FactoryDefaultPath);
            // The probe manager is initialized before it is registered and before its live visual
            // is read for Area.
            probeManager.Initialize();
            ProbeManager = probeManager;
            Settings.Services.RegisterService(typeof(IProbeManager), ProbeManager);
            Service = new MeasureServiceImpl();
            Settings.Services.RegisterService(typeof(IMeasureService), Service);
            // First throws if the live visual has no visual area, so every test needs the shipped
            // probe setup to provide one.
            Area = ProbeManager.ScanImage.LiveVisual.VisualAreas.First();
        }

        public ModelSettings Settings { get; }

        public IProbeManager ProbeManager { get; }

        public MeasureServiceImpl Service { get; }

        public IVisualArea Area { get; }

        /// <summary>
        /// The application's configuration as the service loads it (factory defaults, then what is saved).
        /// </summary>
        public MeasureApplication LoadApplication(MeasureAppMetas metas)
        {
            // The application is created with Notset priority and probe C5-2. LoadApplicationMeta
            // then fills it for that same probe, so a later save and reload read back the same
            // configuration.
            var app = new MeasureApplication("ABD", "ABD", "ABD", DefinitionPriorityEnum.Notset, "C5-2", null, null);
            metas.LoadApplicationMeta(app, "C5-2");
            return app;
        }

        public ITopItem Item(MeasureApplication app, string mode, string name, string method = null)
        {
            var folder = app.Modes[mode].AvailableFolders.First();
            // The folder must be initialized before its AvailableItems are read. First throws if
            // no item has the given name.
            folder.Initialize();
            var item = folder.AvailableItems.First(x => x.Name == name);
            item.Initialize(null);
            if (method != null)
            {
                // A method is only set for items whose associated item is multi-method. For any
                // other item the cast throws.
                var multi = (IMultiMethodItem)((TopItem)item).AssociatedItem;
                multi.WorkingMethod = multi.AvailableMethods.TryGetItem(method);
            }
            return item;
        }

        public PointInfo Point(PointAction action, double x, double y)
        {
            // Only MouseDown marks the point as pressed. For example, Point(MouseMove, 4, 5)
            // places an unpressed point at (4, 5) cm, inside a 20 × 20 cm image.
            return new PointInfo(Area, action, action == PointAction.MouseDown, new DPoint(x, y), new DPoint(x, y), new DRect(0, 0, 20, 20), Unit.cm, Unit.cm, null, null);
        }

        public ShippedSettings SystemSettings { get; }

        public void Dispose()
        {
            // Disposal runs in the reverse order of construction.
            SystemSettings.Dispose();
            Settings.Dispose();
        }
    }
}
