using System.Collections.Generic;

namespace Alsaren.Models.Adorners.DopplerTraces
{
    /// <summary>
    /// Computes the traces to display.
    /// </summary>
    public enum ASEType
    {
        /// <summary>
        /// No traces will be computed and displayed.
        /// </summary>
        Off,

        /// <summary>
        /// Only the maximum velocity will be computed and displayed.
        /// </summary>
        Max,

        /// <summary>
        /// Only the average/mean velocity will be computed and displayed.
        /// </summary>
        Mean,

        /// <summary>
        /// Both traces (maximum and average) will be computed and displayed.
        /// </summary>
        Both,

        // Written for the build: the names the measure module (013) gives these traces: none, the
        // maximum (valid speed, the clinical trace), the mean (backscatter, time-averaged mean) and
        // both (for the heart rate); the mean of the SVI tracking follows as a new member.
        NoneTrace = Off, MaxTracking = Max, VaildSpeed = Max, TClinical = Max,
        MeanTracking = Mean, Backscatter = Mean, TAMean = Mean, HR = Both,
        // the render module's names: PW draws the maximum, CW the mean, Mix both
        PW = Max, CW = Mean, Mix = Both,
        // the 015 semi-auto trace view's names: the maximum line, the mean line, both lines
        MaxTrace = Max, MeanTrace = Mean, MaxMeanTrace = Both,
        MeanTrackingSVI
    };

    /// <summary>
    /// Determines the region that will be used to calculate traces.
    /// </summary>
    public enum ASEOrientation
    {
        /// <summary>
        /// The region above the zero line will be used.
        /// </summary>
        Above,

        /// <summary>
        /// The region below the zero line will be used.
        /// </summary>
        Below,

        /// <summary>
        /// The regions above and below will be used.
        /// </summary>
        Both,

        // Written for the build: the names the measure module (013) gives these regions.
        Positive = Above, Negative = Below, Reverse = Below, Auto = Both
    }

   /// <summary>
   /// Two-way text mapping for the trace enums. Both and MaxMean, and Both and AboveBelow, are
   /// paired, so enum names are not the stored text.
   /// </summary>
   public static class DopplerTraceEnums
    {
        /// <summary>
        /// Forward table; the reverse tables are built from it, so a new member needs only one
        /// entry here.
        /// </summary>
        private static readonly Dictionary<ASEType, string> _traceMethodsToStringMapping
            = new Dictionary<ASEType, string>
            {
                {ASEType.Off, "Off"},
                {ASEType.Max, "Max"},
                {ASEType.Mean, "Mean"},
                {ASEType.Both, "MaxMean"}
            };
        private static readonly Dictionary<ASEOrientation, string> _traceDirectionsToStringMapping
            = new Dictionary<ASEOrientation, string>
            {
                {ASEOrientation.Above, "Above"},
                {ASEOrientation.Below, "Below"},
                {ASEOrientation.Both, "AboveBelow"}
            };
        private static readonly Dictionary<string, ASEType> _stringToTraceMethodsMapping
            = new Dictionary<string, ASEType>();
        private static readonly Dictionary<string, ASEOrientation> _stringToTraceDirectionsMapping
            = new Dictionary<string, ASEOrientation>();

        /// <summary>
        /// Fills the reverse lookups from the forward tables. Duplicate text values would overwrite
        /// silently, and the last entry would win.
        /// </summary>
        static DopplerTraceEnums()
        {
            foreach (var mapping in _traceMethodsToStringMapping)
            {
                _stringToTraceMethodsMapping[mapping.Value] = mapping.Key;
            }
            foreach (var mapping in _traceDirectionsToStringMapping)
            {
                _stringToTraceDirectionsMapping[mapping.Value] = mapping.Key;
            }
        }

        public static string ConvertToString(this ASEOrientation traceDirection)
        {
            // A value outside the table returns null, since TryGetValue leaves the out string at
            // its default.
            _traceDirectionsToStringMapping.TryGetValue(traceDirection, out string value);
            return value;
        }

        public static string ConvertToString(this ASEType traceMethod)
        {
            _traceMethodsToStringMapping.TryGetValue(traceMethod, out string value);
            return value;
        }

        /// <summary>
        /// Null, empty or unknown text, including a different letter case, returns defaultValue.
        /// For example "AboveBelow" gives Both and "above" gives the default.
        /// </summary>
        public static ASEOrientation ToTraceDirection(this string obj, ASEOrientation defaultValue)
        {
            if (string.IsNullOrEmpty(obj) || !_stringToTraceDirectionsMapping.TryGetValue(obj, out ASEOrientation value))
            {
                value = defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Same fallback rule as ToTraceDirection. For example "MaxMean" gives Both.
        /// </summary>
        public static ASEType ToTraceMethod(this string obj, ASEType defaultValue)
        {
            if (string.IsNullOrEmpty(obj) || !_stringToTraceMethodsMapping.TryGetValue(obj, out ASEType value))
            {
                value = defaultValue;
            }
            return value;
        }
    }
}
