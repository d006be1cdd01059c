// Written for the build: declared nowhere in the sources. The measure module (013) and its views convert
// measured values between units of one kind (lengths, areas, volumes, times, gestational days and
// weeks, masses, velocities, accelerations, flows, angles, percentages) and show a value with its unit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Infrastructure.Enums
{
    public static class UnitExtension
    {
        /// <summary>
        /// Each unit's kind and its size in the kind's first unit.
        /// </summary>
        private static readonly Dictionary<Unit, KeyValuePair<int, double>> Factors = new Dictionary<Unit, KeyValuePair<int, double>>();

        static UnitExtension()
        {
            Add(1, Unit.mm, 1, Unit.um, 0.001, Unit.cm, 10, Unit.inch, 25.4, Unit.ft, 304.8);
            Add(2, Unit.mm2, 1, Unit.cm2, 100, Unit.m2, 1e6);
            Add(3, Unit.mm3, 1, Unit.mil, 1, Unit.cm3, 1000, Unit.ml, 1000, Unit.L, 1e6);
            Add(4, Unit.msec, 1, Unit.s, 1000, Unit.minute, 60000, Unit.hour, 3600000);
            Add(5, Unit.day, 1, Unit.week, 7, Unit.week_day, 7);
            Add(6, Unit.g, 1, Unit.ng, 1e-9, Unit.mg, 0.001, Unit.kg, 1000, Unit.oz, 28.349523125, Unit.lb, 453.59237);
            Add(7, Unit.mms, 1, Unit.cms, 10, Unit.ms, 1000);
            Add(8, Unit.mms2, 1, Unit.cms2, 10);
            Add(9, Unit.mils, 0.001, Unit.mls, 1, Unit.cm3s, 1, Unit.milmin, 1.0 / 60000, Unit.mlmin, 1.0 / 60, Unit.Lmin, 1000.0 / 60);
            Add(10, Unit.degree, 1, Unit.radian, 180 / Math.PI);
            Add(11, Unit.percent, 1, Unit.fraction, 100);
        }

        private static void Add(int kind, params object[] unitsAndSizes)
        {
            for (int i = 0; i < unitsAndSizes.Length; i += 2)
            {
                Factors[(Unit)unitsAndSizes[i]] = new KeyValuePair<int, double>(kind, Convert.ToDouble(unitsAndSizes[i + 1], CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The value in the target unit; false (and NaN) when the two units are not of one kind.
        /// </summary>
        public static bool TryConvertUnit(this float value, Unit sourceUnit, Unit targetUnit, out float result)
        {
            KeyValuePair<int, double> source, target;
            if (sourceUnit == targetUnit)
            {
                result = value;
                return true;
            }
            if (Factors.TryGetValue(sourceUnit, out source) && Factors.TryGetValue(targetUnit, out target) && source.Key == target.Key)
            {
                result = (float)(value * source.Value / target.Value);
                return true;
            }
            result = float.NaN;
            return false;
        }

        /// <summary>
        /// The units a value of this unit converts to, itself among them.
        /// </summary>
        public static IEnumerable<Unit> GetConvertibleUnits(this Unit unit)
        {
            KeyValuePair<int, double> factor;
            if (!Factors.TryGetValue(unit, out factor))
            {
                return new[] { unit };
            }
            return Factors.Where(x => x.Value.Key == factor.Key).Select(x => x.Key).ToList();
        }

        /// <summary>
        /// The value's text and the unit's text (translated when asked); weeks and days are shown
        /// as "20w3d", a date kept as DateTime ticks (an EDD) as the date in the current culture's short
        /// date pattern (the system setting's date format), a missing value as an empty text.
        /// </summary>
        public static string[] FormatedValue(this Unit unit, float value, bool needTranslate = false)
        {
            string unitText = unit.GetDescription();
            string valueText;
            if (float.IsNaN(value) || float.IsInfinity(value))
            {
                valueText = string.Empty;
            }
            else if (unit == Unit.week_day)
            {
                var days = (int)Math.Round(value * 7, MidpointRounding.AwayFromZero);
                valueText = string.Format(CultureInfo.InvariantCulture, "{0}w{1}d", days / 7, days % 7);
                unitText = string.Empty;
            }
            else if (unit == Unit.Tick)
            {
                valueText = value >= DateTime.MinValue.Ticks && value < DateTime.MaxValue.Ticks
                    ? new DateTime((long)value).ToString("d", CultureInfo.CurrentCulture)
                    : string.Empty;
                unitText = string.Empty;
            }
            else
            {
                valueText = value.ToString("0.#####", CultureInfo.CurrentCulture);
            }
            return new[] { valueText, needTranslate ? TranslateHelper.Translate(unitText) : unitText };
        }
    }
}
