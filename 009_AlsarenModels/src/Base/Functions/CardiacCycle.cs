/*
 * Value type for one detected cardiac cycle. It holds the systole start, diastole end, systolic
 * peak and MinimumAbsoluteVelocity points, a position counter and the valid region the cycle came
 * from. The E and A wave points are settable and are left at their defaults by the constructor.
 */
using System;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;
using Alsaren.Utilities;

namespace Alsaren.Models.Base.Functions
{
    public struct CardiacCycle
    {
        /// <summary>
        /// Chaining to this() zero-initialises the struct so the auto-property setters may be
        /// called here.
        /// </summary>
        public CardiacCycle(DPoint systoleStart, DPoint diastoleEnd, DPoint peakSystolic, DPoint md, int index, int regionId = 0)
            : this()
        {
            SystoleStart = systoleStart;
            DiastoleEnd = diastoleEnd;
            PeakSystolic = peakSystolic;
            MinimumAbsoluteVelocity = md;
            Index = index;
            RegionId = regionId;
        }

        public DPoint SystoleStart { get; private set; }

        public DPoint DiastoleEnd { get; private set; }

        public DPoint PeakSystolic { get; private set; }

        public DPoint MinimumAbsoluteVelocity { get; private set; }

        public int Index { get; private set; }

        /// <summary>
        /// E波结束点
        /// </summary>
        public DPoint EPeakEnd { get; set; }
        /// <summary>
        /// A波开始点
        /// </summary>
        public DPoint APeakStart { get; set; }
        /// <summary>
        /// E波点
        /// </summary>
        public DPoint EPeak { get; set; }
        /// <summary>
        /// A波点
        /// </summary>
        public DPoint APeak { get; set; }

        /// <summary>
        /// Because this is a struct, setting this on a copy read out of a list leaves the stored
        /// element unchanged. It must therefore be set before the cycle is added, as Update does.
        /// </summary>
        public int RegionId { get; set; }
    }
}
