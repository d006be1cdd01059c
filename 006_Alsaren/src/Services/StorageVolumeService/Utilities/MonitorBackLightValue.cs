/*
 * Holds one monitor's backlight range together with its default and current levels, and converts
 * the two levels to and from a settings section. The range is not written to the section, so a
 * value rebuilt from a section always has the range 0 to 100.
 */
using System.Globalization;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
    /// <summary>
    /// Backlight range and values of one monitor. The default and current values are kept in a
    /// settings section (DefaultBackLight, CurrentBackLight) by MonitorBacklightHelper.
    /// </summary>
    public class MonitorBackLightValue
    {
        private const string DefaultValueKey = "DefaultBackLight";
        private const string CurrentValueKey = "CurrentBackLight";

        /// <summary>
        /// Range 0 to 100, with both levels at 0.
        /// </summary>
        public static readonly MonitorBackLightValue Empty = new MonitorBackLightValue(0, 0);

        public int MinValue { get; private set; }

        public int MaxValue { get; private set; }

        public int DefaultValue { get; set; }

        public int CurrentValue { get; set; }

        public MonitorInfo MonitorInfo { get; internal set; }

        /// <summary>
        /// Fixes the range at 0 to 100. The four-argument constructor takes current before max, and
        /// default last.
        /// </summary>
        public MonitorBackLightValue(int defaultValue, int currentValue)
            : this(0, currentValue, 100, defaultValue)
        {
        }

        /// <summary>
        /// Values are stored as given, with no check that current or default lies between min and
        /// max.
        /// </summary>
        public MonitorBackLightValue(int minValue, int currentValue, int maxValue, int defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            CurrentValue = currentValue;
            DefaultValue = defaultValue;
        }

        public MonitorBackLightValue(ParamDefaultValueSection section)
            : this(0, 0)
        {
            Update(section);
        }

        /// <summary>
        /// Takes the default and current values the section holds; a value it lacks is kept.
        /// </summary>
        public void Update(ParamDefaultValueSection section)
        {
            // Keys other than the two are ignored. If a key repeats, its last value wins.
            foreach (var parameter in section.Parameters)
            {
                if (parameter.Key == DefaultValueKey)
                {
                    // int.Parse throws on text that is not an integer, and any value read before
                    // it stays changed.
                    DefaultValue = int.Parse(parameter.Value, CultureInfo.InvariantCulture);
                }
                else if (parameter.Key == CurrentValueKey)
                {
                    CurrentValue = int.Parse(parameter.Value, CultureInfo.InvariantCulture);
                }
            }
        }

        public ParamDefaultValueSection ToSection(string name)
        {
            var section = new ParamDefaultValueSection(name);
            section.AddParam(DefaultValueKey, DefaultValue.ToString(CultureInfo.InvariantCulture));
            section.AddParam(CurrentValueKey, CurrentValue.ToString(CultureInfo.InvariantCulture));
            return section;
        }
    }
}
