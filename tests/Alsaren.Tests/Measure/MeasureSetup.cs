using System;
using System.IO;
using System.Linq;
using Alsaren.DataTypes;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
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
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Models;
using Alsaren.Tests.SystemServices;
using UtilityService;

namespace Alsaren.Tests.Measure
{
    /// <summary>
    /// The measure service as the start makes it (system settings, render service), its measure
    /// configuration folder and OB tables under the test's root, and an image area the points are
    /// placed on (in cm).
    /// </summary>
    internal sealed class MeasureSetup : IDisposable
    {
        public MeasureSetup()
        {
            Settings = new ModelSettings();
            Settings.Set("PathManager", "MeasureFolder", "measure");
            Settings.Set("PathManager", "UserdefinedFolder", "userdefined");
            Settings.Set("PathManager", "OBTableFolder", Path.Combine(ShippedEtc, "OBTables"));
            // The system settings the measure module reads, as shipped (the fetal weight and GA tables:
            // Hadlock; GA and EDD shown after an OB measure).
            SystemSettings = new ShippedSettings(Settings);
            Directory.CreateDirectory(Path.Combine(ServiceManager.RootPath, "measure"));
            Settings.Services.RegisterService(typeof(ITaskManagerFactory), TaskManagerFactory.Instance);
            Settings.Services.RegisterService(typeof(IPathManager), new InterfaceDouble<IPathManager>().Answer("FactoryDefaultPath", Path.Combine(Settings.Root, "Factory")).Object);
            Settings.Services.RegisterService(typeof(IRenderService), new RenderServiceImpl(null));
            ProbeManager = new InterfaceDouble<IProbeManager>().Answer("PreDefinedApplications", new NotificationList<ApplicationCategoryInfo>()).Object;
            Settings.Services.RegisterService(typeof(IProbeManager), ProbeManager);
            Service = new MeasureServiceImpl();
            Settings.Services.RegisterService(typeof(IMeasureService), Service);
            Area = new InterfaceDouble<IVisualArea>().Answer("Adorners", new NotificationList<IAdorner>()).Object;
        }

        /// <summary>
        /// The etc folder shipped beside the workstation (copied beside the test's output).
        /// </summary>
        public static string ShippedEtc => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "etc");

        public ModelSettings Settings { get; }

        public IProbeManager ProbeManager { get; }

        public MeasureServiceImpl Service { get; }

        public IVisualArea Area { get; }

        /// <summary>
        /// The application's configuration as the service loads it (factory defaults, then what is saved).
        /// </summary>
        public MeasureApplication LoadApplication(MeasureAppMetas metas, string id = "ABD")
        {
            var app = new MeasureApplication(id, id, id, DefinitionPriorityEnum.Notset, "C5-2", null, null);
            metas.LoadApplicationMeta(app, "C5-2");
            return app;
        }

        public ITopItem Item(MeasureApplication app, string mode, string name, string method = null)
        {
            var folder = app.Modes[mode].AvailableFolders.First();
            folder.Initialize();
            var item = folder.AvailableItems.First(x => x.Name == name);
            item.Initialize(null);
            if (method != null)
            {
                var multi = (IMultiMethodItem)((TopItem)item).AssociatedItem;
                multi.WorkingMethod = multi.AvailableMethods.TryGetItem(method);
            }
            return item;
        }

        public PointInfo Point(PointAction action, double x, double y, Unit unit = Unit.cm)
        {
            return new PointInfo(Area, action, action == PointAction.MouseDown, new DPoint(x, y), new DPoint(x, y), new DRect(0, 0, 20, 20), unit, unit, null, null);
        }

        public ShippedSettings SystemSettings { get; }

        public void Dispose()
        {
            SystemSettings.Dispose();
            Settings.Dispose();
        }
    }
}
