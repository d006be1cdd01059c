using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure
{
    // Written for the build (declared nowhere; the carotid measure menu lists them): the carotid measures.
    // A Measure item measures the whole image as soon as it is chosen; a Draw item measures what is drawn on
    // the image with the mouse, a new feature for each press.

    public enum ItemType
    {
        Measure,
        Draw
    }

    /// <summary>
    /// The wall(s) an IMT range is measured on.
    /// </summary>
    public enum IMTType
    {
        IMTSelectTypeAnt,
        IMTSelectTypePost,
        IMTSelectTypeBoth
    }

    public abstract class Carotid3DMeasureItem
    {
        protected Carotid3DMeasureItem(string name, ItemType itemType)
        {
            Name = name;
            ItemType = itemType;
        }

        public string Name { get; }

        public ItemType ItemType { get; }

        /// <summary>
        /// The feature the item measures now; Execute makes a new one.
        /// </summary>
        public CarotidMeasureFeature Feature { get; set; }

        public abstract void Execute();

        /// <summary>
        /// A Draw item's answer to the mouse on the image.
        /// </summary>
        internal virtual void OnMouseAction(MouseActionArgs args, CarotidMeasureManager manager)
        {
        }
    }

    /// <summary>
    /// A line dragged from the press to the release.
    /// </summary>
    public class StraightLineMeasureItem : Carotid3DMeasureItem
    {
        private StraightLineFeature _drawing;

        public StraightLineMeasureItem(string name) : base(name, ItemType.Draw)
        {
        }

        public override void Execute()
        {
            Feature = new StraightLineFeature(Name, null);
        }

        internal override void OnMouseAction(MouseActionArgs args, CarotidMeasureManager manager)
        {
            if (args.Action == MouseActionEnum.Pressed)
            {
                _drawing = StartLine(manager);
                _drawing.SetPoint(0, args.Point);
                _drawing.SetPoint(1, args.Point);
                return;
            }
            if (_drawing == null)
            {
                return;
            }
            _drawing.SetPoint(1, args.Point);
            _drawing.Calculate(manager.Scale);
            if (args.Action == MouseActionEnum.Released)
            {
                var line = _drawing;
                _drawing = null;
                EndLine(line, manager);
            }
        }

        /// <summary>
        /// The line and its row in the results come with the press, so the row follows the value as it is drawn.
        /// </summary>
        protected virtual StraightLineFeature StartLine(CarotidMeasureManager manager)
        {
            Execute();
            Feature.Unit = manager.Unit;
            manager.AddFeature(Feature);
            manager.AddResultNode(Feature);
            return (StraightLineFeature)Feature;
        }

        protected virtual void EndLine(StraightLineFeature line, CarotidMeasureManager manager)
        {
        }
    }

    /// <summary>
    /// An outline traced while the mouse is pressed.
    /// </summary>
    public class AreaMeasureItem : Carotid3DMeasureItem
    {
        private AreaFeature _drawing;

        public AreaMeasureItem(string name) : base(name, ItemType.Draw)
        {
        }

        public override void Execute()
        {
            Feature = new AreaFeature(Name, null);
        }

        internal override void OnMouseAction(MouseActionArgs args, CarotidMeasureManager manager)
        {
            if (args.Action == MouseActionEnum.Pressed)
            {
                Execute();
                _drawing = (AreaFeature)Feature;
                _drawing.Unit = manager.Unit + "²";
                manager.AddFeature(_drawing);
                manager.AddResultNode(_drawing);
            }
            if (_drawing == null)
            {
                return;
            }
            _drawing.InnerPoints.Add(args.Point);
            _drawing.Calculate(manager.Scale);
            if (args.Action == MouseActionEnum.Released)
            {
                _drawing = null;
            }
        }
    }

    /// <summary>
    /// IMT in a dragged rectangle, on the wall(s) of its type; the display measures it once the rectangle is drawn.
    /// </summary>
    public abstract class AutoRangeMeasureItem : Carotid3DMeasureItem
    {
        private readonly IMTType _type;
        private AutoRangeFeature _drawing;

        protected AutoRangeMeasureItem(string name, IMTType type) : base(name, ItemType.Draw)
        {
            _type = type;
        }

        public override void Execute()
        {
            Feature = new AutoRangeFeature(Name, _type);
        }

        internal override void OnMouseAction(MouseActionArgs args, CarotidMeasureManager manager)
        {
            if (args.Action == MouseActionEnum.Pressed)
            {
                Execute();
                _drawing = (AutoRangeFeature)Feature;
                _drawing.SetRange(args.Point, args.Point);
                manager.AddFeature(_drawing);
                return;
            }
            if (_drawing == null)
            {
                return;
            }
            _drawing.SetRange(_drawing.StartPoint, args.Point);
            if (args.Action == MouseActionEnum.Released)
            {
                var range = _drawing;
                _drawing = null;
                manager.AddResultNode(range);
                range.Finish();
            }
        }
    }

    public class AntMeasureItem : AutoRangeMeasureItem
    {
        public AntMeasureItem(string name) : base(name, IMTType.IMTSelectTypeAnt)
        {
        }
    }

    public class PostMeasureItem : AutoRangeMeasureItem
    {
        public PostMeasureItem(string name) : base(name, IMTType.IMTSelectTypePost)
        {
        }
    }

    public class AntAndPostMeasureItem : AutoRangeMeasureItem
    {
        public AntAndPostMeasureItem(string name) : base(name, IMTType.IMTSelectTypeBoth)
        {
        }
    }

    /// <summary>
    /// Plaques found on the whole image.
    /// </summary>
    public class PlaqueDetectionMeasureItem : Carotid3DMeasureItem
    {
        public PlaqueDetectionMeasureItem(string name) : base(name, ItemType.Measure)
        {
        }

        public override void Execute()
        {
            Feature = new PlaqueDetectionFeature(Name);
        }
    }

    /// <summary>
    /// The intima found on the whole image.
    /// </summary>
    public class IntimaDetectionMeasureItem : Carotid3DMeasureItem
    {
        public IntimaDetectionMeasureItem(string name) : base(name, ItemType.Measure)
        {
        }

        public override void Execute()
        {
            Feature = new IntimaDetectionFeature(Name);
        }
    }

    /// <summary>
    /// Stenosis from two lines, D1 and D2 (its inner items), each drawn as the selected inner item.
    /// </summary>
    public class StenosisMeasureItem : Carotid3DMeasureItem
    {
        public StenosisMeasureItem(string name) : base(name, ItemType.Draw)
        {
            InnerItems = new List<Carotid3DMeasureItem> { new StenosisLineItem(this, "D1"), new StenosisLineItem(this, "D2") };
            SelectedInnerItem = InnerItems[0];
        }

        public IList<Carotid3DMeasureItem> InnerItems { get; }

        public Carotid3DMeasureItem SelectedInnerItem { get; set; }

        public override void Execute()
        {
            Feature = new StenosisFeature(Name);
        }

        internal override void OnMouseAction(MouseActionArgs args, CarotidMeasureManager manager)
        {
            SelectedInnerItem?.OnMouseAction(args, manager);
        }

        /// <summary>
        /// The stenosis a line goes into: the one measured now, or a new one.
        /// </summary>
        internal StenosisFeature CurrentStenosis(CarotidMeasureManager manager)
        {
            if (Feature == null || !manager.ContainsFeature(Feature))
            {
                Execute();
                manager.AddFeature(Feature);
                manager.AddResultNode(Feature);
            }
            return (StenosisFeature)Feature;
        }

        private class StenosisLineItem : StraightLineMeasureItem
        {
            private readonly StenosisMeasureItem _stenosis;

            public StenosisLineItem(StenosisMeasureItem stenosis, string name) : base(name)
            {
                _stenosis = stenosis;
            }

            protected override StraightLineFeature StartLine(CarotidMeasureManager manager)
            {
                var line = _stenosis.CurrentStenosis(manager).StartLine(Name, manager.Unit);
                Feature = line;
                return line;
            }

            protected override void EndLine(StraightLineFeature line, CarotidMeasureManager manager)
            {
                _stenosis.CurrentStenosis(manager).Calculate(manager.Scale);
            }
        }
    }

    /// <summary>
    /// Follows the mouse on the image, for the cross that stands for the cursor there.
    /// </summary>
    public class CrossGuiderItem
    {
        public event EventHandler<MeasureCarotidPoint> MeasureCarotidPointChanged;

        internal void Move(MeasureCarotidPoint point)
        {
            MeasureCarotidPointChanged?.Invoke(this, point);
        }
    }
}
