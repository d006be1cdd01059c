using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features.ResultNode;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Written for the build (declared nowhere; the carotid display's canvas, menus, shapes and results ask for
    /// it): the measures and notes on the carotid measure image.
    /// </summary>
    public interface ICarotidMeasureManager : IClientManager
    {
        /// <summary>
        /// The measure canvas; the image is shown in RegionRect on it.
        /// </summary>
        IntSize CanvasSize { get; }

        /// <summary>
        /// The measure image's size in pixels; setting it places the image on the canvas (RegionRect) and raises
        /// ImageSizeChanged.
        /// </summary>
        IntSize ImageSize { get; set; }

        IntRect? RegionRect { get; }

        /// <summary>
        /// The physical length of one image pixel, in Unit.
        /// </summary>
        float MeterPerPixel { get; set; }

        float PhysicalLegth { get; set; }

        string Unit { get; set; }

        bool IsMeasurePause { get; set; }

        bool IsAnnotationPause { get; set; }

        IList<Carotid3DMeasureItem> CarotidMeasureItems { get; }

        Carotid3DMeasureItem CurrentMeasureItem { get; set; }

        CarotidAnnotationItem CurrentAnnotationItem { get; set; }

        CrossGuiderItem CurrentCrossGuiderItem { get; }

        int AnnotationFeaturesCount { get; }

        event EventHandler ImageSizeChanged;

        event EventHandler<CollectionChangedArgs<ICarotidFeature>> CarotidFeatureCollectionChanged;

        event EventHandler<CollectionChangedArgs<CarotidBaseNode>> CarotidFeatureNodeCollectionChanged;

        void MoveActionChanged(MouseActionArgs args);

        void AddFeature(ICarotidFeature feature);

        bool ContainsFeature(ICarotidFeature feature);

        void AddResultNode(CarotidMeasureFeature feature);

        void RemoveFeatureAction(ICarotidFeature feature);

        void RemoveLastFeatureAction();

        void RemoveAllFeaturesAction();
    }
}
