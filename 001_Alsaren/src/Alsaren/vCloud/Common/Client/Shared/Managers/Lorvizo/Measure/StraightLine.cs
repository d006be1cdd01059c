/*
 * Straight-line measurement: the shape's value is the distance between the start and end guiders.
 * Each axis difference is first converted to physical units, and then the hypotenuse is taken.
 */
using System;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure
{
    public class StraightLine : DrawingShape
    {
        public StraightLine(int index, RegionRect regionRect) : base(index, regionRect)
        {
        }

        public override string DisplayValue
        {
            get
            {
                double result = 0;
                if (EndCrossGuider != null)
                {
                    // For example, real differences of 30 and 40 points at 0.1 per point on each
                    // axis give SqrtValue(3, 4) = 5.
                    result = SqrtValue(Math.Abs(EndCrossGuider.RealTouchX - StartCrossGuider.RealTouchX) * RegionRect.XPhysicalPerPoint(),
                       Math.Abs(EndCrossGuider.RealTouchY - StartCrossGuider.RealTouchY) * RegionRect.YPhysicalPerPoint());

                }
                // For example, Index 1 and a result of 5 give "1.<translated name>:  5.000"
                // followed by the unit, padded to width 7 with three decimals. Only XUnit is
                // shown.
                return string.Format($"{Index}.{TranslateHelper.Translate("StraightLine")}" + ":{0,7:f3} {1}", result,
                    RegionRect.XUnit);
            }
        }

        protected override TouchPoint GetScaledEndPoint(float x, float y)
        {
            var scaleX = GetScaleX(x);
            var scaleY = GetScaleY(y);
            return new TouchPoint(scaleX, scaleY);
        }

        public override bool IsValidShape()
        {
            // Purely horizontal or vertical lines pass this check, since only one delta must be
            // non-zero.
            if (EndCrossGuider != null && (Math.Abs(EndCrossGuider.RealTouchX - StartCrossGuider.RealTouchX) > 0
                || Math.Abs(EndCrossGuider.RealTouchY - StartCrossGuider.RealTouchY) > 0))
            {
                return true;
            }
            return false;
        }
    }
}
