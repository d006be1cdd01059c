using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.OBGraphs;
using Alsaren.Tests.Foundation;
using Exam = Alsaren.Modules.ExamInfoModule.ExamInfo;
using PatientInfo = Alsaren.Modules.ExamInfoModule.PatientInfo;
using Xunit;

namespace Alsaren.Tests.Measure
{
    /// <summary>
    /// The OB graph window's view model (the measure window's EnterOBGraph opens it) over the workstation's start, the
    /// running exam of a patient and the shipped growth tables (Hadlock's under etc/OBTables/FG). Its constructor stops
    /// at the printer selector under Mono (PrintConfiguration holds a ReachFramework type: see ObGraphCollection), so what
    /// it does after it for the graphs, Initialize (the running exam's OB information, the graph types and their views),
    /// is run after it.
    /// (A growth curve's earlier values can't be followed here: the curve reads MeasureSettingVM, which holds a
    /// PresentationCore type, and Mono's WeakEventManager never subscribes to the source of HistoricalMeasuredValues.)
    /// </summary>
    [Collection(ObGraphCollection.Name)]
    public class ObGraphTests : IDisposable
    {
        private readonly ShippedStart _shipped = new ShippedStart();
        private readonly ObGraphViewModel _graph;

        public ObGraphTests()
        {
            _shipped.Start();
            ServiceManager.Instance.GetService<IRunningExam>().CurrentExam = new Exam(new PatientInfo(Guid.NewGuid()));
            _graph = (ObGraphViewModel)FormatterServices.GetUninitializedObject(typeof(ObGraphViewModel));
            Assert.Throws<TargetInvocationException>(() => typeof(ObGraphViewModel).GetConstructor(Type.EmptyTypes).Invoke(_graph, null));
            typeof(ObGraphViewModel).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_graph, null);
        }

        public void Dispose()
        {
            _graph.Dispose();
            _shipped.Dispose();
        }

        [Fact]
        public void TheBarGraphsCurrentLineIsDeleted()
        {
            _graph.BarTypes.SelectedIndex = 0;
            var bar = (BarGraph)_graph.FetalGrowthViews.Single();
            // The open configuration's "Add" line takes the first growth table and is followed by a new "Add" line.
            bar.MeasuredValues.Single().StartToConfig();
            bar.SupportedMeasureNomenclature.SelectedIndex = 0;
            var line = bar.MeasuredValues.First();
            Assert.False(line.IsEmptyLine);

            line.StartToConfig();
            bar.DeleteCurrentLine.Execute(null);

            Assert.DoesNotContain(line, bar.MeasuredValues);
            Assert.True(bar.MeasuredValues.Single().IsEmptyLine);
        }

        [Fact]
        public void TheGrowthBarFollowsTheUltrasoundAgeOfTheScanPicked()
        {
            // Two scans of the running exam, with a BPD whose age is 140 and 161 days, shown on a growth bar.
            _graph.BarTypes.SelectedIndex = 0;
            var exam = ServiceManager.Instance.GetService<IRunningExam>().CurrentExam;
            foreach (var scanAge in new[] { Tuple.Create("OB", 140), Tuple.Create("GYN", 161) })
            {
                var scan = new ScanNode(exam, new ApplicationInfo { Id = scanAge.Item1, Name = scanAge.Item1, CategoryName = "OB" });
                var bpd = new MeasuredFeature("BPD", "BPD");
                bpd.UpdateValue("GA", "GA", scanAge.Item2, Unit.day);
                scan.AddMeasuredFeature(0, scanAge.Item1, scanAge.Item1, "B", "Fetal Biometry", bpd);
                exam.AddScanNode(scan);
            }
            typeof(ObGraphViewModel).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_graph, null);
            _graph.GestationAgeOrigin = GestationalAgeOrigin.AverageUS;
            var bar = (BarGraph)_graph.FetalGrowthViews.Single();
            Assert.Equal(161 / 7.0, bar.GestationalAgeInWeek, 3);

            _graph.SelectedScanNode = _graph.ScanNodes.First();

            Assert.Equal(140, _graph.GestationAgeInDays);
            Assert.Equal(140 / 7.0, bar.GestationalAgeInWeek, 3);
        }

        [Fact]
        public void TheGaAndEddTitlesNameTheClinicalOriginTheExamTakesOn()
        {
            _graph.BarTypes.SelectedIndex = 0;
            var obInfo = ServiceManager.Instance.GetService<IRunningExam>().CurrentExam.OBInfo;
            obInfo.GestationalAgeOrigin = GestationalAgeOrigin.LMP;
            Assert.Equal(TranslateHelper.Translate("GA") + "(" + TranslateHelper.Translate("LMP") + ")", _graph.GestationalAgeTitle);

            // With the ultrasound age shown, as well.
            _graph.GestationAgeOrigin = GestationalAgeOrigin.AverageUS;
            obInfo.GestationalAgeOrigin = GestationalAgeOrigin.BBT;
            Assert.Equal(TranslateHelper.Translate("EDD") + "(" + TranslateHelper.Translate("BBT") + ")", _graph.EstimateDueDateTitle);
        }
    }
}
