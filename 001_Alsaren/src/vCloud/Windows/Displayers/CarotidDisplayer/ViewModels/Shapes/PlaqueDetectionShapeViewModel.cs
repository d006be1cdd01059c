/*
 * Runs automatic plaque detection once, while the shape is being built, and writes the results
 * into the feature. The constructor takes the current measure bitmap, the meter-per-pixel scale
 * and the region rectangle from the managers, then calls ExecuteDetect. With no region nothing
 * further happens. If no plaques are found, a hint is shown and the feature is removed through the
 * manager. Otherwise the feature is added as a result node, and each plaque adds an outline result
 * feature and an area row.
 */
using Alsaren.Infrastructure.DataTypes;
using System;
using System.Collections.Generic;
using System.Drawing;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectPlaque;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features.ResultNode;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Rectangle = System.Drawing.Rectangle;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class PlaqueDetectionShapeViewModel : MeasureShapeBaseViewModel
    {
        private readonly ICarotidMeasureManager _carotidMeasureManager;
        private readonly PlaqueDetectionFeature _feature;
        private readonly float _physicalPerPixel;
        private readonly IntRect? _regionRect;
        private readonly Bitmap _measureBitmap;

        public PlaqueDetectionShapeViewModel(PlaqueDetectionFeature feature)
            : base(feature)
        {
            _feature = feature;
            var bitmapManager = AppManager.Instance.GetManager<IMeasureImageManager>();
            _measureBitmap = bitmapManager.CurrentMeasureBitmap;

            _carotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
            _physicalPerPixel = _carotidMeasureManager.MeterPerPixel;
            _regionRect = _carotidMeasureManager.RegionRect;

            ExecuteDetect();
        }

        private void ExecuteDetect()
        {
            // Without a region the feature is neither added nor removed, and no hint is shown.
            if (!_regionRect.HasValue)
            {
                return;
            }

            CarotidPlaqueAutoDetection auto = new CarotidPlaqueAutoDetection();
            List<Plaque> plaques = auto.AutoDetect(_measureBitmap, _physicalPerPixel);

            // A count of zero means no plaque was found.
            if (plaques.Count <= 0)
            {
                var hintManager = AppManager.Instance.GetManager<IUIManager>();
                hintManager.ShowHintMessage("NoPlaque");

                _carotidMeasureManager.RemoveFeatureAction(_feature);
                return;
            }


            // The result node is added before the loop fills the feature's result lists.
            _carotidMeasureManager.AddResultNode(_feature);
            // Labels follow detection order, P1, P2 and so on. For example, the first plaque's row
            // is P1.Area, with an area of 3.456 shown as 3.46 in mm².
            int index = 1;
            foreach (Plaque plaque in plaques)
            {
                // The plaque edge points are converted with the region rectangle and the bitmap's
                // width and height into MeasureCarotidPoint values for the outline.
                List<MeasureCarotidPoint> points =
                    CarotidMeasurePointsConverter.ConvertPointsIntimaToCanvas(plaque.PlaqueEdgePoints,
                        _regionRect.Value, _measureBitmap.Width, _measureBitmap.Height);

                string plaqueIndex = $"P{index++}";

                _feature.AutoMeasureResultFeatures.Add(new PlaqueResultFeature(points, plaqueIndex));
                _feature.AutoMeasureInnerResults.Add(new CarotidInnerNode($"{plaqueIndex}.Area", $"{plaque.PlaqueArea:F2}", "mm²"));
            }
        }
    }
}
