/*
 * Measures through a MeasureSetup made for each test and disposed after it. One test files an
 * IMT's feature in a scan node between clicks and expects the worksheet's Average row to show the
 * measured value. The other builds the IMT trend window under a German culture and checks that its
 * normal-band points keep the values as written. The class is in the MeasureItemsCollection
 * collection.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.RenderModule;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.WorkSheets;
using Alsaren.Presentation.ViewModels.Measurement.WorkSheets;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
using Exam = Alsaren.Modules.ExamInfoModule.ExamInfo;
using PatientInfo = Alsaren.Modules.ExamInfoModule.PatientInfo;
using Xunit;

namespace Alsaren.Tests.Measure
{
    [Collection(MeasureItemsCollection.Name)]
    public class WorksheetTests : IDisposable
    {
        private readonly MeasureSetup _setup = new MeasureSetup();

        public void Dispose() => _setup.Dispose();

        [Fact]
        public void AnImtFiledAtItsFirstClickShowsItsMeasuredValueInTheWorksheetRow()
        {
            // The item is picked by application, group, name and method, here a manual left
            // anterior CCA IMT.
            var imt = _setup.Item(_setup.LoadApplication(new MeasureAppMetas(_setup.Service, _setup.ProbeManager)), "Tissue", "Ant.CCA IMT L", "Manual");
            // The first click at (1, 1) creates the feature, so it exists before it is filed
            // below.
            imt.Execute(_setup.Point(PointAction.MouseDown, 1, 1));
            // The measure service files the feature in the exam's worksheet at the click that makes it
            // (MeasuredResults.AddItemFeature); the calculator then clears and remakes its values.
            _setup.Settings.Services.RegisterService(typeof(IRunningExam), new RunningExamImpl());
            var scan = new ScanNode(new Exam(new PatientInfo(Guid.NewGuid())), new ApplicationInfo { Id = "ABD", Name = "ABD", CategoryName = "ABD" });
            scan.AddMeasuredFeature(0, "ABD", "ABD", "B", "General", (MeasuredFeature)imt.Feature);
            // The closing click is 1.07 − 1 = 0.07 from the start, and the Average row is expected
            // to read 0.7 to two decimals.
            imt.Execute(_setup.Point(PointAction.MouseMove, 1, 1.07));
            imt.Execute(_setup.Point(PointAction.MouseDown, 1, 1.07));

            // Each Single asserts one group in the scan, one measurement in it and one feature
            // node, and then picks the one value row named Average.
            var row = scan.Single().Single().FeatureNodes.Single().Rows.OfType<ValueRow>().Single(x => x.ValueName == "Average");
            Assert.Equal(0.7f, ((FloatValue)row.Result).Value, 2);
        }

        [Fact]
        public void TheImtTrendsNormalBandsAreReadAsWrittenWhateverTheMachinesCulture()
        {
            _setup.Settings.Services.RegisterService(typeof(IRunningExam), new RunningExamImpl());
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // In de-DE the dot is a group separator and not the decimal point, so a band read
                // with the current culture would not give 0.612 or 0.788.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var window = new ImtWindowVm();
                Assert.Equal(new Point(25, 0.612), window.LeftTableMaxData[0]);
                Assert.Equal(new Point(75, 0.788), window.RightTableMinData[5]);
            }
            finally
            {
                // The thread's culture is restored even when an assertion fails, so later tests on
                // this thread are not run under de-DE.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
