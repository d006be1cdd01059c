/*
 * Represents one line of a bar graph. A data line carries a title, minimum, maximum and mean plus
 * its table, while a placeholder line is flagged empty and titled "Add". Both kinds keep their
 * owning graph, and StartToConfig hands the line back to that graph to start configuring it.
 */
using Alsaren.Modules.MeasureModule.OBGraphs;

namespace Alsaren.Modules.MeasureModule.View.OBGraphs
{
    public class BarGraphLine
    {
        public OBTable Table { get; private set; }

        public string LineTitle { get; private set; }

        public double MinValue { get; private set; }

        public double MaxValue { get; private set; }

        public double MeanValue { get; private set; }

        public BarGraph ParentGraph { get; private set; }

        public bool IsEmptyLine { get; private set; }

        /// <summary>
        /// The constructor to build every visiable bar graph line
        /// </summary>
        public BarGraphLine(string title, double min, double max, double mean, OBTable table, BarGraph graph)
        {
            this.LineTitle = title;
            this.MinValue = min;
            this.MaxValue = max;
            this.MeanValue = mean;
            this.Table = table;

            this.ParentGraph = graph;

            this.IsEmptyLine = false;
        }

        /// <summary>
        /// The constructor to build an empty line
        /// </summary>
        internal BarGraphLine(BarGraph graph)
        {
            // Min, max and mean stay 0 and Table stays null on an empty line, so callers should
            // check IsEmptyLine before reading them.
            this.LineTitle = "Add";
            this.ParentGraph = graph;
            this.IsEmptyLine = true;
        }

        public void StartToConfig()
        {
            ParentGraph.StartConfigLine(this);
        }
    }
}
