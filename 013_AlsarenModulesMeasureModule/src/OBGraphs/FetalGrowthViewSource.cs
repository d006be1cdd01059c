/*
 * Holds the point lists for the Max, Mean and Min curves of a growth chart, keyed by ValueSpec.
 * OBTable.GetFetalGrowthViewSource fills all three.
 */
namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public class FetalGrowthViewSource
    {
        private readonly Dictionary<ValueSpec, List<Point>> _lines;

        public FetalGrowthViewSource()
        {
            this._lines = new Dictionary<ValueSpec, List<Point>>();
        }

        public void UpdateGraphLinePoints(ValueSpec line, List<Point> points)
        {
            this._lines[line] = points;
        }

        public IEnumerable<Point> GetLinePoints(ValueSpec line)
        {
            // Indexing throws KeyNotFoundException for a curve that was never set, and a stored
            // null comes back as an empty sequence.
            var result = this._lines[line];
            return result ?? Enumerable.Empty<Point>();
        }

        public enum ValueSpec
        {
            Max,

            Mean,

            Min
        }
    }
}
