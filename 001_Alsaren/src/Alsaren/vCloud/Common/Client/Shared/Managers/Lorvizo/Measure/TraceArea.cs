/*
 * Measures a freehand traced area. As the start or end cross guider is dragged, each new position
 * is stored as a scaled point, prepended or appended to ScalePoints. A position within 20 units of
 * the current end point is dropped. A jump of more than 60 units also records an AutoFillLine.
 * When the two guiders come within 20 units of each other and there are at least three points, the
 * shape closes itself and ignores later moves. DisplayValue reports the polygon's area in physical
 * units squared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure
{
    public class TraceArea : DrawingShape
    {
        public const int PointRadius = 5;
        /// <summary>
        /// Distance in real region coordinates beyond which the gap to a new point is also recorded
        /// as an AutoFillLine.
        /// </summary>
        private const int PointFarAwayDistance = 60;

        public List<TouchPoint> ScalePoints { get; }

        public List<AutoFillLine> AutoFillLines { get; }

        /// <summary>
        /// Once true, Move returns at once for all further input.
        /// </summary>
        public bool IsAutoEnd { get; private set; }

        /// <summary>
        /// A new point this close to the current end point is dropped. The same distance decides
        /// when the start and end guiders are close enough to auto-close.
        /// </summary>
        private readonly int _pointNearbyDistance = 20;

        public TraceArea(int index, RegionRect regionRect)
            : base(index, regionRect)
        {
            AutoFillLines = new List<AutoFillLine>();
            ScalePoints = new List<TouchPoint>();
        }

        /// <summary>
        /// Only cm and mm get a squared label. Any other unit gives an empty string.
        /// </summary>
        private string GetAreaUnit()
        {
            switch (this.RegionRect.XUnit)
            {
                case AlsarenUnit.cm:
                    return "cm\u00B2";
                case AlsarenUnit.mm:
                    return "mm\u00B2";
                default:
                    return string.Empty;
            }
        }

        public override string DisplayValue
        {
            get
            {
                var value = CalculateArea();
                // The area is already rounded to two decimals, so the three-decimal field always
                // shows a trailing 0.
                return string.Format("{0}.{1}:{2,7:f3} {3}", Index, TranslateHelper.Translate("TraceArea"),
                    value, GetAreaUnit());
            }
        }
        /// <summary>
        /// Fans triangles out from the first point. Each loop term is twice the signed area of (p0,
        /// pi, pi+1), and the absolute value of half the sum is rounded to two decimals. Example:
        /// (0,0),(4,0),(4,3) gives a term of 4*3-4*0=12, so the area is 6. With fewer than three
        /// points the loop does not run, and the result is 0.
        /// </summary>
        private double CalculateArea()
        {
            if (!ScalePoints.Any())
            {
                return 0d;
            }
            var measureResult = 0d;
            var startPointX = GetPhysicalX(ScalePoints[0]);
            var startPointY = GetPhysicalY(ScalePoints[0]);
            for (int i = 1; i < ScalePoints.Count - 1; i++)
            {
                var midPointX = GetPhysicalX(ScalePoints[i]);
                var midPointY = GetPhysicalY(ScalePoints[i]);
                var endPointX = GetPhysicalX(ScalePoints[i + 1]);
                var endPointY = GetPhysicalY(ScalePoints[i + 1]);
                measureResult += startPointX * midPointY - startPointY * midPointX + startPointY * endPointX - 
                    startPointX * endPointY + midPointX * endPointY - endPointX * midPointY;
            }
            return Math.Round(Math.Abs(-measureResult / 2), 2);
        }

        private double GetPhysicalX(TouchPoint touchPoint)
        {
            // Converts into region coordinates first, then scales by the region's physical size
            // per point.
            return touchPoint.GetRealX(this.RegionRect) * this.RegionRect.XPhysicalPerPoint();
        }

        private double GetPhysicalY(TouchPoint touchPoint)
        {
            return touchPoint.GetRealY(this.RegionRect) * this.RegionRect.YPhysicalPerPoint();
        }

        public override void Move(float x, float y)
        {
            // Shifts the input by RelativeStartTouchPoint minus RelativeTouchPoint. For example,
            // start 100, touch 110 and input 130 give 120.
            x = RelativeStartTouchPoint.X - (RelativeTouchPoint.X - x);
            y = RelativeStartTouchPoint.Y - (RelativeTouchPoint.Y - y);
            if (IsAutoEnd || !IsValidEndPoint(x, y))
            {
                return;
            }
            State = DrawingShapeState.Moving;
            SelectedCrossGuider.Move(x, y);
            // Points are recorded only once an end guider exists. Before that, only the selected
            // guider moves.
            if (EndCrossGuider != null)
            {
                if (SelectedCrossGuider == EndCrossGuider)
                {
                    // Dragging the end guider appends and dragging the start guider prepends, so
                    // ScalePoints stays ordered along the trace.
                    InsertEnd(x, y);
                }
                if (SelectedCrossGuider == StartCrossGuider)
                {
                    InsertHeader(x, y);
                }
                // Checked after the new point is added, so the three-point minimum counts it.
                if (IsStartEndCrossGuiderNeerby())
                {
                    AutoEnd();
                }
                OnDisplayValueChanged();
            }
        }

        private void InsertHeader(float x, float y)
        {
            Func<TouchPoint> choosePointFunc = () => ScalePoints.FirstOrDefault();
            Action addPointAction = () =>
            {
                ScalePoints.Insert(0, new TouchPoint(GetScaleX(x), GetScaleY(y)));
            };
            AddPoint(x, y, choosePointFunc, addPointAction);
        }

        private void InsertEnd(float x, float y)
        {
            Func<TouchPoint> choosePointFunc = () => ScalePoints.LastOrDefault();
            Action addPointAction = () =>
            {
                ScalePoints.Add(new TouchPoint(GetScaleX(x), GetScaleY(y)));
            };
            AddPoint(x, y, choosePointFunc, addPointAction);
        }

        private void AddPoint(float x, float y, Func<TouchPoint> choosePointFunc, Action addPointAction)
        {
            // On an empty list the point is appended, whichever end is being dragged. Otherwise it
            // is compared with the current end point. If SqrtValue gives 15, the point is dropped.
            // If it gives 50, the point is added. If it gives 70, the point is added and a fill
            // line is recorded from the old end point to it.
            var pointForChecking = choosePointFunc();
            if (pointForChecking != null)
            {
                var pointForCheckingX = pointForChecking.GetRealX(this.RegionRect);
                var pointForCheckingY = pointForChecking.GetRealY(this.RegionRect);
                if (!IsPointNearby(pointForCheckingX, pointForCheckingY, x, y))
                {
                    if (IsPointFarAway(pointForCheckingX, pointForCheckingY, x, y))
                    {
                        AutoFillLines.Add(new AutoFillLine(pointForChecking, new TouchPoint(GetScaleX(x), GetScaleY(y)), this.RegionRect));
                    }
                    addPointAction();
                }
            }
            else
            {
                ScalePoints.Add(new TouchPoint(GetScaleX(x), GetScaleY(y)));
            }
        }

        protected override TouchPoint GetScaledEndPoint(float x, float y)
        {
            // The shape's end point is always the start guider's point, which makes the outline
            // closed.
            return StartCrossGuider.ScaleTouchPoint;
        }

        public override bool IsValidShape()
        {
            // Valid as soon as one point exists, although the area stays 0 until there are three.
            return ScalePoints.Any();
        }

        private void AutoEnd()
        {
            // Snaps the end guider onto the start guider before End(). Setting IsAutoEnd then
            // makes Move ignore further drags.
            EndCrossGuider.Move(StartCrossGuider.RealTouchX, StartCrossGuider.RealTouchY);
            End();
            IsAutoEnd = true;
            State = DrawingShapeState.End;
        }

        private bool IsStartEndCrossGuiderNeerby()
        {
            // The three-point minimum keeps a trace from closing immediately, while its end is
            // still near its start.
            if (IsPointNearby(StartCrossGuider.RealTouchX, StartCrossGuider.RealTouchY, EndCrossGuider.RealTouchX, EndCrossGuider.RealTouchY)
                && ScalePoints.Count >= 3)
            {
                return true;
            }
            return false;
        }

        private bool IsPointNearby(float startPointX, float startPointY, float endPointX, float endPointY)
        {
            // Inclusive at 20, while the far-away test is exclusive at 60. Gaps from 20 up to 60
            // add a point without a fill line.
            if (SqrtValue(startPointX - endPointX, startPointY - endPointY) <= _pointNearbyDistance)
            {
                return true;
            }

            return false;
        }

        private bool IsPointFarAway(float startPointX, float startPointY, float endPointX, float endPointY)
        {
            if (SqrtValue(startPointX - endPointX, startPointY - endPointY) > PointFarAwayDistance)
            {
                return true;
            }
            return false;
        }
    }
}
