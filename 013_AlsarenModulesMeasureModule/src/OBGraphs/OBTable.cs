/*
 * Holds one parsed obstetric table: rows keyed by a measured value from the MEAS column, each
 * carrying named entries such as MEAN, MIN, MAX and SD, plus the unit of each column.
 * TableDataParser builds instances and Load attaches the description. Search finds the row nearest
 * a measurement, which GetGestationalAgeRange turns into a mean age with min and max bounds in
 * weeks. GetGrowthAgeByLinearInterpolation blends MEAN between two rows, SearchByGrowthAge maps an
 * age back to a row, and GetFetalGrowthViewSource turns every row into chart points.
 */
namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    using Alsaren.Infrastructure;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Modules.MeasureModule.Results;

    /// <summary>
    /// The table files would be load and construct into objects of this
    /// class. 
    /// </summary>
    public class OBTable
    {
        /// <summary>
        /// Message for the InvalidOperationException thrown when a MIN, MAX or SD entry has a unit
        /// that is neither the measurement unit nor day or week.
        /// </summary>
        private const string TableDataErrorMsg = "Table data not supported.";
        /// <summary>
        /// Rows in file order; interpolation and the age search rely on them ascending by measured
        /// value.
        /// </summary>
        private readonly List<TableLine> _tableData;
        /// <summary>
        /// Unit of each column name from ValuePattern, such as MEAS or MEAN, as read from
        /// TableUnit.
        /// </summary>
        private readonly Dictionary<string, Unit> _tableUnits;
        
        public enum MeasureToolType
        {
            Distance,
            Perimeter,
            Area
        }

        /// <summary>
        /// One table row: MeasuredValue holds the MEAS column and Datas holds the other columns in
        /// pattern order. As a struct it is copied on return, but the Datas list inside it is
        /// shared.
        /// </summary>
        public struct TableLine
        {
            public double MeasuredValue { get; set; }
            public List<FloatValue> Datas { get; set; }
        }

        public OBTableDescription Description { get; private set; }

        public string ValuePattern { get; internal set; }

        public TableType TableType { get; internal set; }

        public double TableMinValue { get; internal set; }

        public double TableMaxValue { get; internal set; }

        public double Step { get; internal set; }

        public List<double> TableRange { get; internal set; }

        public List<double> GraphRange { get; internal set; }

        public string TemplateName { get; internal set; }

        public string TableName { get; internal set; }

        public MeasureToolType ToolType { get; internal set; }

        /// <summary>
        /// Copies the rows and the unit map, then records the smallest and largest measured values;
        /// those bounds decide which measurements Search and interpolation accept.
        /// </summary>
        internal OBTable(IEnumerable<TableLine> data, IDictionary<string, Unit> targetUnits)
        {
            this._tableData = new List<TableLine>(data);
            this._tableUnits = new Dictionary<string, Unit>(targetUnits);

            if (this._tableData.Count > 0)
            {
                this.TableMinValue = this._tableData.Min(x => x.MeasuredValue);
                this.TableMaxValue = this._tableData.Max(x => x.MeasuredValue);
            }
            else
            {
                // With no rows both bounds are NaN, and since every comparison with NaN is false,
                // Search and GetGrowthAgeByLinearInterpolation treat every input as out of range.
                this.TableMinValue = this.TableMaxValue = Double.NaN;
            }
        }

        /// <summary>
        /// Parse logs errors and returns OBTable.Empty instead of throwing, so a bad file yields a
        /// table with no rows rather than an exception.
        /// </summary>
        public static OBTable Load(OBTableDescription tableDescription)
        {
            var result = TableDataParser.Parse(tableDescription.FilePath);
            result.Description = tableDescription;
            return result;
        }

        #region new methods for getting units.

        public Unit GetMeanValueUnit()
        {
            // Unlike the other unit lookups this one has no fallback: a table without a MEAN
            // column throws KeyNotFoundException.
            return this._tableUnits["MEAN"];
        }

        /// <summary>
        /// Returns Unit.None for a column name that is not in ValuePattern.
        /// </summary>
        public Unit GetValuePatternUnit(string patternName)
        {
            Unit unit;
            var result = this._tableUnits.TryGetValue(patternName, out unit);
            if (!result)
            {
                unit = Unit.None;
            }

            return unit;
        }
        
        public Unit GetMeasuredValueUnit()
        {
            Unit unit;
            var result = this._tableUnits.TryGetValue("MEAS", out unit);
            if (!result)
            {
                unit = Unit.None;
            }

            return unit;
        }

        #endregion

        /// <summary>
        /// Builds the three chart curves with gestational age in weeks on X and the measured value
        /// on Y. Each row adds one Mean point. Min and Max points come from explicit MIN or MAX
        /// entries, or from SD when neither is present. Throws InvalidOperationException for a MIN,
        /// MAX or SD unit that is neither the measurement unit nor day or week.
        /// </summary>
        public FetalGrowthViewSource GetFetalGrowthViewSource()
        {
            var meanValues = new List<Point>();
            var maxValues = new List<Point>();
            var minValues = new List<Point>();

            foreach (var data in this._tableData)
            {
                var tableMeasureValue = data.MeasuredValue;
                var targetUnit = this.GetMeasuredValueUnit();
                // Set once any MIN or MAX entry is used, so the SD step below is skipped for this
                // row.
                var setExcludeSdValues = false;

                // Step 1: Half day representation.

                var meanRepresent = data.Datas.Find(x => x.Description == "MEAN");
                // Every row needs a MEAN entry; without one, Find returns null and the conversion
                // throws NullReferenceException. Example: a MEAN of 140 days becomes X = 20.
                var tableMeanValueForAgeMonth = GestationalAgeToWeekValue(meanRepresent);
                meanValues.Add(new Point(tableMeanValueForAgeMonth, tableMeasureValue));

                var minRepresent = data.Datas.Find(x => x.Description == "MIN");
                if (minRepresent != null)
                {
                    // A bound in the measurement unit is a measured value at the same age, so it
                    // keeps the mean's X and changes Y.
                    if (minRepresent.Unit == targetUnit)
                    {
                        minValues.Add(new Point(tableMeanValueForAgeMonth, minRepresent.Value));
                        setExcludeSdValues = true;
                    }
                    else // Convert to week day.
                    {
                        if (minRepresent.Unit == Unit.day || minRepresent.Unit == Unit.week)
                        {
                            setExcludeSdValues = true;
                            var tableMinValueForAgeMonth = GestationalAgeToWeekValue(minRepresent);
                            maxValues.Add(new Point(tableMinValueForAgeMonth, tableMeasureValue));
                        }
                        else
                        {
                            throw new InvalidOperationException(TableDataErrorMsg);
                        }
                    }
                }

                var maxRepresent = data.Datas.Find(x => x.Description == "MAX");
                if (maxRepresent != null)
                {
                    if (maxRepresent.Unit == targetUnit)
                    {
                        maxValues.Add(new Point(tableMeanValueForAgeMonth, maxRepresent.Value));
                        setExcludeSdValues = true;
                    }
                    else
                    {// Convert to week day.
                        if (maxRepresent.Unit == Unit.day || maxRepresent.Unit == Unit.week)
                        {
                            setExcludeSdValues = true;
                            var tableMaxValueForAgeMonth = GestationalAgeToWeekValue(maxRepresent);
                            minValues.Add(new Point(tableMaxValueForAgeMonth, tableMeasureValue));
                        }
                        else
                        {
                            throw new InvalidOperationException(TableDataErrorMsg);
                        }
                    }
                }

                // Step 2: SD representation.

                var sdRepresent = data.Datas.Find(x => x.Description == "SD");
                if (!setExcludeSdValues && sdRepresent != null)
                {
                    // An SD in the measurement unit widens Y: with MEAS 50 and SD 4, the points
                    // are Y = 46 and Y = 54 at the mean's age.
                    if (sdRepresent.Unit == targetUnit)
                    {
                        var sdValue = sdRepresent.Value;
                        minValues.Add(new Point(tableMeanValueForAgeMonth, tableMeasureValue - sdValue));
                        maxValues.Add(new Point(tableMeanValueForAgeMonth, tableMeasureValue + sdValue));
                    }
                    else
                    {
                        if(sdRepresent.Unit == Unit.day || sdRepresent.Unit == Unit.week)
                        {
                            var sdValue = sdRepresent.Value;
                            if (sdRepresent.Unit == Unit.day)
                            {
                                sdValue /= TableDataParser.DaysOfWeek;
                            }
                            minValues.Add(new Point(tableMeanValueForAgeMonth+sdValue,tableMeasureValue));
                            maxValues.Add(new Point(tableMeanValueForAgeMonth - sdValue, tableMeasureValue));
                        }
                        else
                        {
                            throw new InvalidOperationException(TableDataErrorMsg);
                        }
                    }
                }
            }

            // All three curves are always set, possibly to empty lists, so GetLinePoints on the
            // result never hits a missing key.
            var agS = new FetalGrowthViewSource();
            agS.UpdateGraphLinePoints(FetalGrowthViewSource.ValueSpec.Mean, meanValues);
            agS.UpdateGraphLinePoints(FetalGrowthViewSource.ValueSpec.Max, maxValues);
            agS.UpdateGraphLinePoints(FetalGrowthViewSource.ValueSpec.Min, minValues);

            return agS;
        }

        /// <summary>
        /// A single shared empty list, returned by Search and SearchByGrowthAge when nothing
        /// matches; callers test Count == 0.
        /// </summary>
        private static readonly List<FloatValue> EmptyTableValues = new List<FloatValue>();

        /// <summary>
        /// A table with no rows and no units, returned by the parser on any failure; its bounds are
        /// NaN.
        /// </summary>
        internal static readonly OBTable Empty = new OBTable(Enumerable.Empty<TableLine>(), new Dictionary<string, Unit>());

        /// <summary>
        /// Returns the columns of the row whose MeasuredValue is nearest to measureValue, for
        /// inputs within the inclusive table range.
        /// </summary>
        internal List<FloatValue> Search(double measureValue)
        {
            if (this.TableMinValue <= measureValue && this.TableMaxValue >= measureValue)
            {
                var errors = this._tableData.Select(x => Math.Abs(x.MeasuredValue - measureValue)).ToList();
                // IndexOf of the minimum picks the first row on a tie. Example: rows 10, 20 and 30
                // with input 15 give errors 5, 5 and 15, so the row at 10 wins.
                var indexOf = errors.IndexOf(errors.Min());

                return this._tableData[indexOf].Datas;
            }
            else
            {
                return EmptyTableValues;
            }
        }

        /// <summary>
        /// Get growth age by linear interpolation algorithm.
        /// </summary>
        internal FloatValue GetGrowthAgeByLinearInterpolation(double measureValue)
        {
            // Check if the mean value is equal to last element in table.
            if (this.TableMaxValue == measureValue)
            {
                // Relies on the last row holding TableMaxValue, which holds when rows ascend; a
                // missing MEAN yields null.
                return this._tableData[this._tableData.Count - 1].Datas.FirstOrDefault(x => x.Description == "MEAN");
            }

            if (this.TableMinValue <= measureValue && this.TableMaxValue > measureValue)
            {
                // Finds the pair of neighbouring rows whose measured values bracket the input,
                // with the lower bound inclusive and the upper bound exclusive.
                for (var i = 0; i < this._tableData.Count - 1; i++)
                {
                    if (_tableData[i].MeasuredValue <= measureValue && measureValue < _tableData[i + 1].MeasuredValue)
                    {
                        var startRepresent = this._tableData[i].Datas.FirstOrDefault(x => x.Description == "MEAN");
                        var endRepresent = this._tableData[i + 1].Datas.FirstOrDefault(x => x.Description == "MEAN");
                        if (startRepresent != null && endRepresent != null)
                        {
                            var start = startRepresent.Value;
                            var end = endRepresent.Value;
                            // Straight-line blend of the two MEAN values. Example: rows at 10 and
                            // 20 with MEAN 98 and 112 give 98 + (15 - 10) * 14 / 10 = 105 for
                            // input 15. The unit is taken from the lower row.
                            var result = start + (measureValue - _tableData[i].MeasuredValue) *
                                         (end - start) /
                                         (_tableData[i + 1].MeasuredValue - _tableData[i].MeasuredValue);

                            return new FloatValue("MEAN")
                            {
                                Value = (float) result,
                                Unit = startRepresent.Unit
                            };
                        }
                    }
                }
            }

            // Null when the input is outside the table, no bracketing pair is found, or either row
            // lacks MEAN.
            return null;
        }

        /// <summary>
        /// Finds the row whose MEAN age is closest to the given age in days, converted to weeks, by
        /// walking forward while the distance keeps shrinking. It relies on MEAN ages rising down
        /// the table and on every row having a MEAN entry.
        /// </summary>
        internal TableLine SearchByGrowthAge(float gaInDays)
        {
            var lastDiff = Double.MaxValue;
            var target = gaInDays / 7d;
            var index = 0;

            for (; index < this._tableData.Count; index++)
            {
                var representation = this._tableData[index].Datas.Find(x => x.Description == "MEAN");
                var diff = Math.Abs(this.GestationalAgeToWeekValue(representation) - target);
                if (diff < lastDiff)
                {
                    lastDiff = diff;
                }
                else
                {
                    // Stops at the first row that is no closer. Example: MEAN ages 19, 20 and 21
                    // against target 20 give distances 1, 0 and 1; the loop breaks at index 2 and
                    // row 1 is returned. If every row is closer than the one before, the last row
                    // is returned.
                    break;
                }
            }

            // Index stays 0 only when the table is empty or the first distance is NaN, and an
            // empty row is returned then.
            if (index == 0)
            {
                return new TableLine { Datas = EmptyTableValues };
            }

            return this._tableData[index - 1];
        }

        /// <summary>
        /// Converts an age entry to weeks: days are divided by seven, and every other unit passes
        /// through unchanged. DAY_OF_YEAR is refused here; the parser already maps it to day for
        /// row entries.
        /// </summary>
        private float GestationalAgeToWeekValue(FloatValue representation)
        {
            var result = representation.Value;

            if (representation.Unit == Unit.DAY_OF_YEAR)
            {
                throw new NotSupportedException();
            }

            if (representation.Unit == Unit.day)
            {
                result /= TableDataParser.DaysOfWeek;
            }
            return result;
        }

        /// <summary>
        /// Turns a measurement into a gestational-age estimate: a Mean entry first, then Min and
        /// Max entries, all in weeks and named after ValueSpec. Returns an empty list when the
        /// value cannot be converted to the table's MEAS unit or lies outside the table.
        /// </summary>
        public IReadableList<FloatValue> GetGestationalAgeRange(FloatValue measureValue)
        {
            var result = new NotificationList<FloatValue>(null, 4);

            float sourceValue;
            var unit = this.GetMeasuredValueUnit();
            // TryConvertUnit brings the input into the unit of the MEAS column; a failed or NaN
            // conversion leaves the list empty.
            if (!measureValue.Value.TryConvertUnit(measureValue.Unit, unit, out sourceValue) || Single.IsNaN(sourceValue))
            {
                return result;
            }

            // Step 1: Add mean, min and max value.
            var targetValue = this.Search(sourceValue);
            if (targetValue.Count != 0)
            {
                var containsMinOrMax = false;

                // First throws InvalidOperationException if the matched row has no MEAN entry.
                var meanRepresent = targetValue.First(x => x.Description == "MEAN");
                float meanValue = GestationalAgeToWeekValue(meanRepresent);
                // Keeps the matched age for the day or week SD case below, because meanValue is
                // reused by the bound lookups.
                var sdCalcRef = meanValue;
                result.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Mean.ToString())
                {
                    Value = meanValue,
                    Unit = Unit.week
                });

                var minRepresent = targetValue.FirstOrDefault(x => x.Description == "MIN");
                if (minRepresent != null)
                {
                    // A MIN in the measurement unit is a measured value: the row nearest it is
                    // looked up, and that row's MEAN age becomes Min. If that value lies outside
                    // the table, nothing is added and the flag stays false, so SD supplies the
                    // bounds.
                    if(minRepresent.Unit == unit)
                    {
                        var minTableValue = this.Search(minRepresent.Value);
                        if (minTableValue.Count != 0)
                        {
                            containsMinOrMax = true;

                            meanRepresent = minTableValue.First(x => x.Description == "MEAN");
                            meanValue = GestationalAgeToWeekValue(meanRepresent);
                            result.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Min.ToString())
                            {
                                Value = meanValue,
                                Unit = Unit.week
                            });
                        }
                    }
                    else if (minRepresent.Unit == Unit.day || minRepresent.Unit == Unit.week)
                    {
                        containsMinOrMax = true;
                        result.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Min.ToString())
                        {
                            Value = this.GestationalAgeToWeekValue(minRepresent),
                            Unit = Unit.week
                        });
                    }
                    else
                    {
                        throw new InvalidOperationException(TableDataErrorMsg);
                    }
                }

                var maxRepresent = targetValue.FirstOrDefault(x => x.Description == "MAX");
                if (maxRepresent != null)
                {
                    if (maxRepresent.Unit == unit)
                    {
                        var maxTableValue = this.Search(maxRepresent.Value);
                        if (maxTableValue.Count != 0)
                        {
                            containsMinOrMax = true;

                            meanRepresent = maxTableValue.First(x => x.Description == "MEAN");
                            meanValue = GestationalAgeToWeekValue(meanRepresent);
                            result.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Max.ToString())
                            {
                                Value = meanValue,
                                Unit = Unit.week
                            });
                        }
                    }
                    else if(maxRepresent.Unit == Unit.day || maxRepresent.Unit == Unit.week)
                    {
                        containsMinOrMax = true;
                        result.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Max.ToString())
                        {
                            Value = this.GestationalAgeToWeekValue(maxRepresent),
                            Unit = Unit.week
                        });
                    }
                    else
                    {
                        throw new InvalidOperationException(TableDataErrorMsg);
                    }
                }

                var sdRepresent = targetValue.FirstOrDefault(x => x.Description == "SD");
                // SD is used only when no MIN or MAX bound was added.
                if (!containsMinOrMax && sdRepresent != null)
                {
                    if (sdRepresent.Unit == unit)
                    {
                        var sdValue = sdRepresent.Value;
                        // An SD in the measurement unit is applied to the measurement, and the
                        // ages of the rows nearest to value minus SD and value plus SD become Min
                        // and Max. Example: measurement 50 with SD 4 looks up rows near 46 and 54.
                        var minTableValue = this.Search(sourceValue - sdValue);
                        if (minTableValue.Count != 0)
                        {
                            meanRepresent = minTableValue.First(x => x.Description == "MEAN");
                            meanValue = GestationalAgeToWeekValue(meanRepresent);
                            result.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Min.ToString())
                            {
                                Value = meanValue,
                                Unit = Unit.week
                            });
                        }

                        var maxTableValue = this.Search(sourceValue + sdValue);
                        if (maxTableValue.Count != 0)
                        {
                            meanRepresent = maxTableValue.First(x => x.Description == "MEAN");
                            meanValue = GestationalAgeToWeekValue(meanRepresent);
                            result.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Max.ToString())
                            {
                                Value = meanValue,
                                Unit = Unit.week
                            });

                        }
                    }
                    else if (sdRepresent.Unit == Unit.day || sdRepresent.Unit == Unit.week)
                    {
                        var sdValue = sdRepresent.Value;
                        if (sdRepresent.Unit == Unit.day)
                        {
                            // Converts days to weeks. Example: a mean age of 20 weeks with an SD
                            // of 7 days gives Max 21 and Min 19, added in that order.
                            sdValue /= 7;
                        }

                        result.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Max.ToString())
                        {
                            Value = sdCalcRef + sdValue,
                            Unit = Unit.week
                        });

                        result.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Min.ToString())
                        {
                            Value = sdCalcRef - sdValue,
                            Unit = Unit.week
                        });
                    }
                    else
                    {
                        throw new InvalidOperationException(TableDataErrorMsg);
                    }
                }
            }

            return result;
        }
    }
}
