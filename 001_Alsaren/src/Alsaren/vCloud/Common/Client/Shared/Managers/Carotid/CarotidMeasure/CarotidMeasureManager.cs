using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features.ResultNode;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure
{
    /// <summary>
    /// Written for the build (the carotid display asks for ICarotidMeasureManager, declared nowhere): keeps the
    /// features on the measure image in the order they were placed, numbers the measures 1, 2, ... in that order,
    /// keeps the results' rows, and hands the mouse on the image to the chosen measure or note.
    /// </summary>
    public class CarotidMeasureManager : ClientManager, ICarotidMeasureManager
    {
        private readonly List<ICarotidFeature> _features = new List<ICarotidFeature>();
        private readonly List<CarotidBaseNode> _nodes = new List<CarotidBaseNode>();
        private IntSize _imageSize;

        public CarotidMeasureManager()
        {
            CarotidMeasureItems = new List<Carotid3DMeasureItem>
            {
                new StraightLineMeasureItem("Distance"),
                new AreaMeasureItem("Area"),
                new AntMeasureItem("Ant.CCA IMT"),
                new PostMeasureItem("Post.CCA IMT"),
                new AntAndPostMeasureItem("Both.CCA IMT"),
                new PlaqueDetectionMeasureItem("Plaque Detection"),
                new IntimaDetectionMeasureItem("Intima Detection"),
                new StenosisMeasureItem("%Stenosis")
            };
            CurrentCrossGuiderItem = new CrossGuiderItem();
        }

        /// <summary>
        /// The carotid build runs on a 1920×1080 screen (App checks it at start); the measure canvas takes its
        /// height at 4:3.
        /// </summary>
        public IntSize CanvasSize { get; } = new IntSize(1440, 1080);

        /// <summary>
        /// An image smaller than the canvas both ways is shown at its size in the canvas's middle; any other fills
        /// the canvas.
        /// </summary>
        public IntSize ImageSize
        {
            get { return _imageSize; }
            set
            {
                _imageSize = value;
                if (value.Width < CanvasSize.Width && value.Height < CanvasSize.Height)
                {
                    var left = (CanvasSize.Width - value.Width) / 2;
                    var top = (CanvasSize.Height - value.Height) / 2;
                    RegionRect = new IntRect(left, top, left + value.Width, top + value.Height);
                }
                else
                {
                    RegionRect = new IntRect(0, 0, CanvasSize.Width, CanvasSize.Height);
                }
                ImageSizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IntRect? RegionRect { get; private set; }

        public float MeterPerPixel { get; set; }

        public float PhysicalLegth { get; set; }

        public string Unit { get; set; }

        public bool IsMeasurePause { get; set; }

        public bool IsAnnotationPause { get; set; }

        public IList<Carotid3DMeasureItem> CarotidMeasureItems { get; }

        public Carotid3DMeasureItem CurrentMeasureItem { get; set; }

        public CarotidAnnotationItem CurrentAnnotationItem { get; set; }

        public CrossGuiderItem CurrentCrossGuiderItem { get; }

        public int AnnotationFeaturesCount => _features.OfType<CarotidAnnotationFeature>().Count();

        /// <summary>
        /// The length of one canvas pixel: the image pixel's, times the image pixels a canvas pixel shows.
        /// </summary>
        internal double Scale => RegionRect.HasValue && RegionRect.Value.Width > 0
            ? MeterPerPixel * (double)ImageSize.Width / RegionRect.Value.Width
            : MeterPerPixel;

        public event EventHandler ImageSizeChanged;

        public event EventHandler<CollectionChangedArgs<ICarotidFeature>> CarotidFeatureCollectionChanged;

        public event EventHandler<CollectionChangedArgs<CarotidBaseNode>> CarotidFeatureNodeCollectionChanged;

        public void MoveActionChanged(MouseActionArgs args)
        {
            CurrentCrossGuiderItem.Move(args.Point);
            if (!IsMeasurePause && CurrentMeasureItem != null && CurrentMeasureItem.ItemType == ItemType.Draw)
            {
                CurrentMeasureItem.OnMouseAction(args, this);
            }
            if (!IsAnnotationPause && CurrentAnnotationItem != null && args.Action == MouseActionEnum.Released)
            {
                var item = CurrentAnnotationItem;
                AddFeature(item.CreateFeature(args.Point));
                if (item.PlacesOnce)
                {
                    CurrentAnnotationItem = new InputAnnotationItem();
                }
            }
        }

        public void AddFeature(ICarotidFeature feature)
        {
            if (feature == null || _features.Contains(feature))
            {
                return;
            }
            _features.Add(feature);
            if (feature is CarotidMeasureFeature measure)
            {
                measure.Annotation = _features.OfType<CarotidMeasureFeature>().Count().ToString();
            }
            CarotidFeatureCollectionChanged?.Invoke(this, new CollectionChangedArgs<ICarotidFeature>(null, new[] { feature }));
        }

        public bool ContainsFeature(ICarotidFeature feature)
        {
            return feature != null && _features.Contains(feature);
        }

        /// <summary>
        /// An automatic measure's row lists its inner results; any other is one row.
        /// </summary>
        public void AddResultNode(CarotidMeasureFeature feature)
        {
            var node = feature is AutoMeasureFeature auto ? new CarotidIMTNode(feature.Name, auto) : new CarotidBaseNode(feature.Name, feature);
            _nodes.Add(node);
            CarotidFeatureNodeCollectionChanged?.Invoke(this, new CollectionChangedArgs<CarotidBaseNode>(null, new[] { node }));
        }

        public void RemoveFeatureAction(ICarotidFeature feature)
        {
            Remove(new[] { feature });
        }

        /// <summary>
        /// Undoes the last measure placed.
        /// </summary>
        public void RemoveLastFeatureAction()
        {
            var last = _features.OfType<CarotidMeasureFeature>().LastOrDefault();
            if (last != null)
            {
                Remove(new ICarotidFeature[] { last });
            }
        }

        public void RemoveAllFeaturesAction()
        {
            Remove(_features.ToList());
        }

        /// <summary>
        /// Drops the features and their rows, and numbers the measures left again.
        /// </summary>
        private void Remove(IList<ICarotidFeature> features)
        {
            var removed = features.Where(f => _features.Remove(f)).ToList();
            if (removed.Count == 0)
            {
                return;
            }
            foreach (var item in CarotidMeasureItems)
            {
                if (removed.Contains(item.Feature))
                {
                    item.Feature = null;
                }
            }
            var nodes = _nodes.Where(n => removed.Contains(n.MeasureFeature)).ToList();
            _nodes.RemoveAll(nodes.Contains);
            if (nodes.Count > 0)
            {
                CarotidFeatureNodeCollectionChanged?.Invoke(this, new CollectionChangedArgs<CarotidBaseNode>(nodes, null));
            }
            CarotidFeatureCollectionChanged?.Invoke(this, new CollectionChangedArgs<ICarotidFeature>(removed, null));
            var index = 1;
            foreach (var measure in _features.OfType<CarotidMeasureFeature>())
            {
                measure.Annotation = (index++).ToString();
            }
        }
    }
}
