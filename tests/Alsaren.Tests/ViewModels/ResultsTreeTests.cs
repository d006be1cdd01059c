using System;
using System.Linq;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Tests.Measure;
using Alsaren.Tests.Models;
using Xunit;
using Exam = Alsaren.Modules.ExamInfoModule.ExamInfo;
using PatientInfo = Alsaren.Modules.ExamInfoModule.PatientInfo;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The measure results tree (fetus, folder, feature, value), as the results window builds it
    /// from the scan's fetus nodes: a measure filed in the scan shows as a feature of its folder with
    /// its value, and leaves the tree when it is taken out of the scan. (The worksheet window's tree
    /// adds its rows through the WPF dispatcher and brushes, which do not run here.)
    /// </summary>
    [Collection("Foundation statics")]
    public class ResultsTreeTests : IDisposable
    {
        private readonly MeasureSetup _setup = new MeasureSetup();

        public void Dispose() => _setup.Dispose();

        [Fact]
        public void AMeasuredDistanceShowsInTheResultsTree()
        {
            var app = _setup.LoadApplication(new MeasureAppMetas(_setup.Service, _setup.ProbeManager));
            var distance = _setup.Item(app, "Tissue", "Distance");
            distance.Execute(_setup.Point(PointAction.MouseDown, 0, 0));
            distance.Execute(_setup.Point(PointAction.MouseMove, 3, 4));
            distance.Execute(_setup.Point(PointAction.MouseDown, 3, 4));
            _setup.Settings.Services.RegisterService(typeof(IRunningExam), new InterfaceDouble<IRunningExam>().Answer("GenerateUid", "1.2").Object);
            var scan = new ScanNode(new Exam(new PatientInfo(Guid.NewGuid())), new ApplicationInfo { Id = "ABD", Name = "ABD", CategoryName = "ABD" });
            var feature = (MeasuredFeature)distance.Feature;
            scan.AddMeasuredFeature(0, "ABD", "ABD", "B", "General", feature);

            var fetus = new FetusNodeVM(scan.Single()) { IsActive = true };

            var node = fetus.Folders.Single().Features.Single();
            Assert.Equal(feature.Name, node.Name);
            var value = node.Values.Single(x => x.Name == "Distance");
            // 5 cm, shown in the length unit the measure settings give (mm).
            Assert.Equal(new[] { "50", "mm" }, value.Items.Skip(2).Take(2).Select(x => x.Description));

            scan.Single().Single().Remove(feature);
            Assert.Empty(fetus.Folders.Single().Features);
        }
    }
}
