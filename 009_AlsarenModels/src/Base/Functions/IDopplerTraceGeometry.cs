/*
 * Adorner geometry holding max and mean Doppler trace lines, cardiac cycles, an average heart
 * value and a trace type.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Adorners.DopplerTraces;

namespace Alsaren.Models.Base.Functions
{
    public interface IDopplerTraceGeometry : IAdornerGeometry
    {
        IReadableList<DPoint> MaxTraceLine { get; }

        IReadableList<DPoint> MeanTraceLine { get; }

        IReadableList<CardiacCycle> CardiacCycles { get; }

        // 心率
        int AvgHeartCycle { get; }

        ASEType TraceType { get; }

        void Reset();

        /// <summary>
        /// Takes both trace lines as point lists, systole starts and peaks as integer indexes, and
        /// valid regions as pairs of integers.
        /// </summary>
        void Update(List<DPoint> maxTraceLine, List<DPoint> meanTraceLine, List<int> systoleStartsIndex, List<int> systolePeaksIndex, List<Tuple<int, int>> validRegions);
    }
}
