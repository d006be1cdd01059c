using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.DataTypes;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Measure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
using Exam = Alsaren.Modules.ExamInfoModule.ExamInfo;
using PatientInfo = Alsaren.Modules.ExamInfoModule.PatientInfo;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Config;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.Config;
using Alsaren.Modules.MeasureModule.View.Results;
using Alsaren.Modules.RenderModule;
using Xunit;

namespace Alsaren.Tests.Measure
{
    [Collection(MeasureItemsCollection.Name)]
    public class MeasureJobTests : IDisposable
    {
        private readonly MeasureSetup _setup = new MeasureSetup();

        public void Dispose() => _setup.Dispose();

        private static float ValueOf(ITopItem item, string output)
        {
            ValueBase value;
            Assert.True(item.Feature.Values.TryGetValue(output, out value), output + " missing");
            return ((FloatValue)value).Value;
        }

        [Fact]
        public void ADistanceIsMeasuredBetweenTwoPointsShownInTheResultsAndKeptInTheExamsWorksheet()
        {
            var metas = new MeasureAppMetas(_setup.Service, _setup.ProbeManager);
            var app = _setup.LoadApplication(metas);
            var distance = _setup.Item(app, "Tissue", "Distance");
            distance.Execute(_setup.Point(PointAction.MouseDown, 1, 1));
            distance.Execute(_setup.Point(PointAction.MouseMove, 4, 5));
            distance.Execute(_setup.Point(PointAction.MouseDown, 4, 5));
            Assert.Equal(5f, ValueOf(distance, "Distance"), 3);

            // Filed as the service files it (MeasuredResults.AddItemFeature): the results window's tree (fetus,
            // folder, feature, value) shows it in the length unit the measure settings give (mm), and the exam saves
            // it with its worksheet and reads it back.
            _setup.Settings.Services.RegisterService(typeof(IRunningExam), new RunningExamImpl());
            var exam = new Exam(new PatientInfo(Guid.NewGuid()));
            var scan = new ScanNode(exam, new ApplicationInfo { Id = "ABD", Name = "ABD", CategoryName = "ABD" });
            scan.AddMeasuredFeature(0, "ABD", "ABD", "B", "General", (MeasuredFeature)distance.Feature);
            var shown = new FetusNodeVM(scan.Single()) { IsActive = true }.Folders.Single().Features.Single().Values.Single(x => x.Name == "Distance");
            Assert.Equal(new[] { "50", "mm" }, shown.Items.Skip(2).Take(2).Select(x => x.Description));
            exam.AddScanNode(scan);
            var reopened = new Exam(new PatientInfo(Guid.NewGuid())) { WorkSheetsXml = exam.WorkSheetsXml };
            var feature = ((ScanNode)reopened.ScanNodes.Single()).Single().Single().Single();
            Assert.Equal(5f, ((FloatValue)feature.Values["Distance"]).Value, 3);
        }

        [Fact]
        public void AnAreaIsMeasuredOnItsTwoAxes()
        {
            var app = _setup.LoadApplication(new MeasureAppMetas(_setup.Service, _setup.ProbeManager));
            var area = _setup.Item(app, "Tissue", "Area", "LW");
            foreach (var line in new[] { new[] { 0, 0, 4, 0 }, new[] { 2, -1, 2, 1 } })
            {
                area.Execute(_setup.Point(PointAction.MouseDown, line[0], line[1]));
                area.Execute(_setup.Point(PointAction.MouseMove, line[2], line[3]));
                area.Execute(_setup.Point(PointAction.MouseDown, line[2], line[3]));
            }
            // An ellipse of axes 4 and 2 cm: pi * 4 * 2 / 4.
            Assert.Equal(6.28f, ValueOf(area, "Area"), 2);
        }
    
        [Fact]
        public void RiAndPiAreReadFromADopplerTrace()
        {
            // One cardiac cycle of the peak trace (s, cm/s) as the trace function hands it on:
            // systole starts at 0 and 4, peaks at 1 (and 4, of the next cycle).
            var trace = new DopplerTraceGeometry { AvgHeartCycle = 1 };
            var points = new[] { 20, 100, 60, 40, 20 }.Select((v, i) => new DPoint(i * 0.25, v)).ToList();
            trace.Update(points, points, new List<int> { 0, 4 }, new List<int> { 1, 4 }, new List<Tuple<int, int>> { Tuple.Create(0, 4) });
            var values = AutoMeasureProvider.CalculateDopplerTrace(trace);
            // PS 100, ED 20, TAMAX the mean of the segments' mid velocities: (60 + 80 + 50 + 30) / 4 = 55.
            Assert.Equal(0.8f, values.TryGetItem("RI").Value, 4);
            Assert.Equal(80f / 55f, values.TryGetItem("PI").Value, 4);
        }

        [Fact]
        public void TheMdOfEachCycleIsTakenWithinThatCycle()
        {
            // Two cardiac cycles: systole starts at 0, 4 and 8 and peaks at 1 and 5. The lowest
            // velocity of the first cycle after its peak is 30 (at 4), of the second 10 (at 7).
            var trace = new DopplerTraceGeometry { AvgHeartCycle = 2 };
            var points = new[] { 20, 100, 60, 40, 30, 100, 50, 10, 20 }.Select((v, i) => new DPoint(i * 0.25, v)).ToList();
            trace.Update(points, points, new List<int> { 0, 4, 8 }, new List<int> { 1, 5, 8 }, new List<Tuple<int, int>> { Tuple.Create(0, 8) });
            var values = AutoMeasureProvider.CalculateDopplerTrace(trace);
            Assert.Equal((30f + 10f) / 2, values.TryGetItem("MD").Value, 4);
        }
    
        [Fact]
        public void TheGestationalAgeOfABpdIsReadFromTheTableItsSettingNames()
        {
            // The BPD's GA processor takes the table the BPD setting names (GATableForSpecificItem):
            // Hadlock's BPD table shipped under etc/OBTables, where 50 mm is 21+1 weeks (148 days), 51 mm 21+3 (150).
            var bpd = (MultiMethodItem)((TopItem)_setup.Item(_setup.LoadApplication(new MeasureAppMetas(_setup.Service, _setup.ProbeManager)), "Tissue", "BPD", "Manual")).AssociatedItem;
            var processor = (GAEDDProcessorByGATable)((MeasureItem)((IMultiMethodItem)bpd).WorkingMethod).Calculator.Processors[GAEDDProcessorByGATable.ID];
            var table = ((StringParameter)_setup.Service.Settings.Parameters["BPD"]).Value;
            Assert.True(processor.IsEnable);
            Assert.Equal("Hadlock", bpd.DescriptionPostfix);

            var value = new FloatValue("BPD") { Value = 5.05f, Unit = Unit.cm };
            var exam = new DateTime(2026, 6, 1);
            var index = new FetalGrowthIndex(OBTableCategory.GA, value, "BPD", table, table, exam, null);
            Assert.Equal(149f, index.GrowthAge.Days, 3);
            Assert.Equal(exam.AddDays(280 - 149), index.EstimateDueDate);
        }
    
        [Fact]
        public void AMeasureConfigurationIsSavedAndLoaded()
        {
            var metas = new MeasureAppMetas(_setup.Service, _setup.ProbeManager);
            var app = _setup.LoadApplication(metas);
            var config = new ConfigFolder(app.Modes["Tissue"].AvailableFolders.First());
            config.DefaultItem = config.Items.TryGetItem("Depth");
            metas.SaveMeasureAppMetas(app);
            var loaded = _setup.LoadApplication(new MeasureAppMetas(_setup.Service, _setup.ProbeManager));
            Assert.Equal("Depth", loaded.Modes["Tissue"].AvailableFolders.First().DefaultItemParam.Value);
        }

        [Fact]
        public void ATypeParamsSectionIsSavedUnderItsOwnName()
        {
            Assert.Equal("TypeParams", MeasureSectionType.TypeParams.ConverterToString());
        }

        [Fact]
        public void AMetaArgumentIsReadWithItsDotWhateverTheCulture()
        {
            // The shipped metas write numbers with the invariant culture ("0.75"); a workstation set to German reads them.
            var meta = new ItemMeta("Flow Vol", MeasureTypes.Distance, DefinitionPriorityEnum.Root);
            meta.Args.Add(new MeasureParam(MeasureParam.CoefficientKey, "0.75", DefinitionPriorityEnum.Root));
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(0.75f, meta.GetArgValue(MeasureParam.CoefficientKey, 0f));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnArgumentWithoutAValueTakesTheChoicePickedInTheConfigWindow()
        {
            var arg = new MeasureParam("Method", null, DefinitionPriorityEnum.Root);
            var choices = new MeasureParam("Method" + MeasureParam.ArgMetaPostfixKey, "Linear;Cubic", DefinitionPriorityEnum.Root);
            var item = new ConfigurableArgItemVM(new ConfigurableArgItem(arg, choices));

            item.Value = "Cubic";

            Assert.Equal("Cubic", arg.Value);
        }

        [Fact]
        public void AGrowthTableWhoseLastColumnIsEmptyIsImported()
        {
            // A spreadsheet saves a row whose last cell (SD) is empty with a trailing comma.
            var csv = Path.Combine(_setup.Settings.Root, "EFW.csv");
            File.WriteAllText(csv, "Growth table\nFG,EFW,Tester,5%~95%,g,week,g\nIndex,GA,Min,Mean,Max,SD\n1,20,250,300,350,\n2,21,300,360,420,\n");
            string error;
            Assert.True(new CsvFileParser().ParserFile(csv, out error), error);
        }

        [Fact]
        public void ASdTableWithoutRowsGivesNoPercentile()
        {
            // A table file whose Data is empty loads as a table without rows.
            var table = new OBTable(Enumerable.Empty<OBTable.TableLine>(), new Dictionary<string, Unit> { { "MEAS", Unit.g }, { "MEAN", Unit.week }, { "SD", Unit.g } }) { TableType = TableType.SD };
            float percentile, limitation;
            Assert.Equal(GrowthIndexValueStatus.Failed, _setup.Service.ObstetricDataProvider.TryLookupPercentileFromTable(table, 300, Unit.g, 140, out percentile, out limitation));
        }

        [Fact]
        public void TheLeftVentricleMassIndexesAreMassesPerBodySurface()
        {
            // The tissue LV study with every result it offers chosen; its six lines (IVSd, LVIDd, ...) each 2 cm.
            var lv = _setup.Item(_setup.LoadApplication(new MeasureAppMetas(_setup.Service, _setup.ProbeManager)), "Tissue", "LV Study");
            var calculator = ((MeasureItem)((TopItem)lv).AssociatedItem).Calculator;
            calculator.EnableOutputs(calculator.AvailableOutputs.ToList(), true);
            // The study reads the exam's BSA through the active visual's clip image, a type Mono can't load (its
            // PresentationCore thumbnail): the service's settings are doubled to answer the default BSA.
            var settings = new InterfaceDouble<IMeasurementSettings>().Answer("GetCurrentExamBSA", 1.8f).Answer("ResultDigits", 2).Object;
            _setup.Settings.Services.RegisterService(typeof(IMeasureService), new InterfaceDouble<IMeasureService>().Answer("Settings", settings)
                .Answer("Results", _setup.Service.Results).Answer("ObstetricDataProvider", _setup.Service.ObstetricDataProvider).Object);
            for (var line = 0; line < 6; line++)
            {
                lv.Execute(_setup.Point(PointAction.MouseDown, 1, line));
                lv.Execute(_setup.Point(PointAction.MouseMove, 3, line));
                lv.Execute(_setup.Point(PointAction.MouseDown, 3, line));
            }

            // The masses are given in kg (FormulasTests), so their indexes in kg per m² of the body surface.
            Assert.Equal(Unit.kg, ((FloatValue)lv.Feature.Values["LVd Mass"]).Unit);
            foreach (var index in new[] { "LVd Mass Index", "LVd Mass Index(ASE)", "LVs Mass Index", "LVs Mass Index(ASE)" })
            {
                Assert.Equal(Unit.kgm2, ((FloatValue)lv.Feature.Values[index]).Unit);
            }
        }

        [Fact]
        public void APercentileReadBackKeepsItsValueWhenItsAgeIsGivenAgain()
        {
            // As a worksheet keeps a BPD's percentile: the 40th at 150 days.
            var value = new FloatValue("BPD") { Value = 5.05f, Unit = Unit.cm };
            var kept = new GrowthPercentile(OBTableCategory.FG, "Hadlock", value, "BPD").Serialize(new XmlDocument());
            kept.SetAttribute("GAinDays", "150");
            kept.SetAttribute("Status", ((int)GrowthIndexValueStatus.Success).ToString());
            kept.SetAttribute("Value", "0.4");
            var percentile = new GrowthPercentile(value, kept);

            percentile.Update(150);

            Assert.Equal(GrowthIndexValueStatus.Success, percentile.Status);
            Assert.Equal(0.4f, percentile.Percentage);
        }

        [Fact]
        public void AUserGrowthTableIsGoneOnceItIsDeleted()
        {
            // The user's own CRL table under Hadlock, who has shipped GA tables too (etc/OBTables/GA).
            var provider = _setup.Service.ObstetricDataProvider;
            var file = Path.Combine(ServiceManager.UserDefinedPath, "OBTables", "GA", "CRL", "Hadlock.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, string.Empty);
            try
            {
                provider.UpdateOBTables();
                Assert.True(provider.TableExists(OBTableCategory.GA, "Hadlock", "CRL"));
            }
            finally
            {
                // the user folder is shared by the test run
                File.Delete(file);
            }

            provider.UpdateOBTables();
            Assert.False(provider.TableExists(OBTableCategory.GA, "Hadlock", "CRL"));
        }
    }
}
