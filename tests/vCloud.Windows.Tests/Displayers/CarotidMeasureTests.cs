/*
 * Tests drive a carotid measure manager the way the display's canvas would: pick a measure item,
 * then feed it a mouse press, move and release. They read the outcome back from a results view
 * model. The constructor registers one configured manager in the app-wide registry, and Dispose
 * clears that registry again, so no test sees another test's manager. The last test skips the
 * manager and calls the static intima smoothing routine directly.
 */
using System;
using System.Drawing;
using System.Linq;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Results;
using Xunit;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// Measuring on the carotid measure image as the display's canvas and results window drive it: the mouse
    /// goes to the chosen measure, the results list each measure by its number on the image.
    /// </summary>
    public class CarotidMeasureTests : IDisposable
    {
        /// <summary>
        /// One manager per test instance; xUnit makes a new instance for each test, so measures
        /// never carry over between tests.
        /// </summary>
        private readonly ICarotidMeasureManager _manager = new CarotidMeasureManager();
        private readonly CarotidResultsControlViewModel _results;

        public CarotidMeasureTests()
        {
            // Clearing before registering leaves this manager as the only one the registry holds
            // for this test.
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager(_manager);
            // A 720×540 image with 0.1 mm pixels, shown at its size in the middle of the canvas.
            _manager.Unit = "mm";
            // Each pixel is 0.1 mm, so a 50-pixel drag reads as 5.00 in the "mm" unit.
            _manager.MeterPerPixel = 0.1f;
            _manager.ImageSize = new IntSize(720, 540);
            // Unpaused by default; the pause test turns it back on to check that drags are then
            // ignored.
            _manager.IsMeasurePause = false;
            _results = new CarotidResultsControlViewModel { IsActive = true };
        }

        public void Dispose()
        {
            // Clears the app-wide registry so the next test, or another test class, does not find
            // this manager.
            AppManager.Instance.Clear();
        }

        /// <summary>
        /// One gesture per call: a press at the start, a single move through the midpoint (415, 320
        /// for the first drag below), and a release at the end.
        /// </summary>
        private void Drag(double x1, double y1, double x2, double y2)
        {
            _manager.MoveActionChanged(new MouseActionArgs(MouseActionEnum.Pressed, new MeasureCarotidPoint(x1, y1)));
            _manager.MoveActionChanged(new MouseActionArgs(MouseActionEnum.Move, new MeasureCarotidPoint((x1 + x2) / 2, (y1 + y2) / 2)));
            _manager.MoveActionChanged(new MouseActionArgs(MouseActionEnum.Released, new MeasureCarotidPoint(x2, y2)));
        }

        [Fact]
        public void DistancesAreMeasuredInTheImageUnitAndNumberedAgainWhenOneIsUndone()
        {
            // Every drag point in these tests lies inside this region.
            Assert.Equal(new IntRect(360, 270, 1080, 810), _manager.RegionRect);
            _manager.CurrentMeasureItem = _manager.CarotidMeasureItems.OfType<StraightLineMeasureItem>().Single();

            // 30 px across and 40 px down give a 50 px line, which is 5.00 mm; the second drag is
            // 20 px straight down, which is 2.00 mm.
            Drag(400, 300, 430, 340);
            Drag(500, 500, 500, 520);

            Assert.Equal(new[] { "1", "2" }, _results.FeatureResults.Select(r => r.IndexInResults));
            Assert.Equal(new[] { "5.00", "2.00" }, _results.FeatureResults.Select(r => r.DisplayValue));
            Assert.All(_results.FeatureResults, r => Assert.Equal("Distance", r.DisplayBriefName));
            Assert.All(_results.FeatureResults, r => Assert.Equal("mm", r.DisplayMeasureUnit));

            // Removing the first measure leaves the 2.00 mm one, and it moves up to number "1".
            _manager.RemoveFeatureAction(_results.FeatureResults[0].MeasureFeature);
            var left = Assert.Single(_results.FeatureResults);
            Assert.Equal("1", left.IndexInResults);
            Assert.Equal("2.00", left.DisplayValue);
        }

        [Fact]
        public void StenosisIsWorkedOutFromItsTwoDiameters()
        {
            var stenosis = _manager.CarotidMeasureItems.OfType<StenosisMeasureItem>().Single();
            _manager.CurrentMeasureItem = stenosis;

            // This first drag measures 100 px, which is D1 = 10.00 mm.
            Drag(400, 300, 400, 400);
            // Switching to the second inner item makes the next drag fill D2 instead of redrawing
            // D1.
            stenosis.SelectedInnerItem = stenosis.InnerItems[1];
            Drag(600, 320, 600, 380);

            var row = Assert.IsType<CarotidIMTNodeViewModel>(Assert.Single(_results.FeatureResults));
            Assert.Equal("%Stenosis", row.DisplayBriefName);
            // 60 px gives D2 = 6.00 mm, and (1 − 6/10) × 100 = 40.00; both diameters sit as
            // sub-rows under one stenosis row.
            Assert.Equal("40.00", row.DisplayValue);
            Assert.Equal(new[] { "D1", "D2" }, row.Results.Select(r => r.DisplayBriefName));
            Assert.Equal(new[] { "10.00", "6.00" }, row.Results.Select(r => r.DisplayValue));
        }

        [Fact]
        public void NothingIsMeasuredWhileMeasuringIsPaused()
        {
            _manager.CurrentMeasureItem = _manager.CarotidMeasureItems.OfType<AreaMeasureItem>().Single();
            // With the pause set, the whole press, move and release sequence produces no result
            // row.
            _manager.IsMeasurePause = true;

            Drag(400, 300, 430, 340);

            Assert.Empty(_results.FeatureResults);
        }

        /// <summary>
        /// The lower intima line smoothed against the upper one (CarotidLowerIntimaMeasurement): a two-point bulge
        /// just before the last point is spread evenly between its neighbours.
        /// </summary>
        [Fact]
        public void ATwoPointBulgeBeforeTheLastPointIsSpreadBetweenItsNeighbours()
        {
            // The index of each y value becomes x, so both lines run from x = 0 to x = 4.
            var upper = new[] { 100, 100, 100, 62, 100 }.Select((y, x) => new Point(x, y)).ToList();
            var lower = new[] { 100, 100, 170, 125, 130 }.Select((y, x) => new Point(x, y)).ToList();

            Assert.Equal(CarotidIntimaMeasureErrorCode.Success, PointsSmooth.SmoothLowerIntimaTwoLine(upper, lower, out var smoothed));

            // The lower list is changed in place: x = 2 and x = 3 (170 and 125) become evenly
            // spaced between x = 1 (100) and x = 4 (130), that is 110 and 120, and the return
            // reports those 2 points.
            Assert.Equal(new[] { 100, 100, 110, 120, 130 }, lower.Select(p => p.Y));
            Assert.Equal(2, smoothed);
        }
    }
}
