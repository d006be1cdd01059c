/*
 * Holds a set of B-lines with their area, distance and peak statistics, and converts them to and
 * from a compact byte form. Pixel geometry in Lines is measured against Bounds. Normalize turns it
 * into normalized coordinates cached in _normalizePoints, with per-line widths in _blineWidth, and
 * ToBytes and Transform call it on demand. FromBytes restores only that cache and the statistics
 * and leaves Lines empty, so Transform with real bounds is how pixel lines come back. Transform
 * also flips the geometry when the requested reverse flags differ from the stored ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataTypes
{
    public class BLineDataInfo
    {
        /// <summary>
        /// Set once the normalized cache is valid; after that Normalize does nothing, so changes
        /// made later to Lines or Bounds do not reach ToBytes or Transform.
        /// </summary>
        private bool _isNormalized;
        /// <summary>
        /// One row per point with two coordinate columns; each line contributes six rows in the
        /// order left start, left end, center start, center end, right start, right end.
        /// </summary>
        private double[,] _normalizePoints;
        /// <summary>
        /// Each BLine.Width, one entry per line, in the same order as the point rows.
        /// </summary>
        private double[] _blineWidth;

        /// <summary>
        /// Header bytes written by BinaryWriter: Version int (4), hasStatistics bool (1), line
        /// count int (4) and two reverse bools (1 each), so 4+1+4+1+1 = 11.
        /// </summary>
        private const int HeaderLength = 11;

        /// <summary>
        /// Counts only Lines, so it is 0 for an object built by FromBytes even when the serialized
        /// data holds lines.
        /// </summary>
        public int BLineCount 
        {
            get { return this.Lines.Count; } 
        }

        public List<BLine> Lines { get; }

        /// <summary>
        /// This integer width list is separate from the per-line widths. ToBytes writes the
        /// statistics block, including AreaPeaks, DistPeaks and the thirteen scalar values, only
        /// when this list is non-empty.
        /// </summary>
        public List<int> BLineWidth { get; }

        public double Area { get; set; }

        public List<double> AreaPeaks { get; }

        public double MeanArea { get; set; }

        public double MaxArea { get; set; }

        public double MinArea { get; set; }

        public double StdArea { get; set; }

        public List<double> DistPeaks { get; set; }

        public double MeanDist { get; set; }

        public double MaxDist { get; set; }

        public double MinDist { get; set; }

        public double StdDist { get; set; }

        public double MeanPeakV { get; set; }

        public double MaxPeakV { get; set; }

        public double MinPeakV { get; set; }

        public double StdPeakV { get; set; }

        public IntRect Bounds { get; set; }

        public bool LateralReverse { get; set; }

        public bool VerticalReverse { get; set; }

        /// <summary>
        /// Starts at 1 and is carried through the copy constructor, FromBytes and Transform.
        /// </summary>
        public int Version { get; private set; }

        public BLineDataInfo()
        {
            Lines = new List<BLine>();
            AreaPeaks = new List<double>();
            DistPeaks = new List<double>();
            BLineWidth = new List<int>();
            Version = 1;
        }

        public BLineDataInfo(List<BLine> lines) : this()
        {
            Lines.AddRange(lines);
        }

        /// <summary>
        /// The lists are new, but they hold the same BLine objects, and the cached arrays are
        /// shared by reference rather than cloned.
        /// </summary>
        public BLineDataInfo(BLineDataInfo other) : this()
        {
            Lines.AddRange(other.Lines);
            AreaPeaks.AddRange(other.AreaPeaks);
            DistPeaks.AddRange(other.DistPeaks);
            BLineWidth.AddRange(other.BLineWidth);
            Area = other.Area;
            MeanArea = other.MeanArea;
            MaxArea = other.MaxArea;
            MinArea = other.MinArea;
            StdArea = other.StdArea;
            MeanDist = other.MeanDist;
            MaxDist = other.MaxDist;
            MinDist = other.MinDist;
            StdDist = other.StdDist;
            MeanPeakV = other.MeanPeakV;
            MaxPeakV = other.MaxPeakV;
            MinPeakV = other.MinPeakV;
            StdPeakV = other.StdPeakV;
            Version = other.Version;
            Bounds = other.Bounds;
            LateralReverse = other.LateralReverse;
            VerticalReverse = other.VerticalReverse;
            _normalizePoints = other._normalizePoints;
            _blineWidth = other._blineWidth;
            _isNormalized = other._isNormalized;
        }

        /// <summary>
        /// Leaves the cache untouched, possibly null, when it is already built, when Bounds has
        /// zero width or height, or when there are no lines. Otherwise it gathers six points per
        /// line (for example, 2 lines give 12 points) and normalizes them against Bounds.
        /// </summary>
        private void Normalize()
        {
            if (_isNormalized)
            {
                return;
            }

            var bounds = Bounds;
            var lineCount = Lines.Count;
            if (bounds.Width == 0 || bounds.Height == 0 || lineCount == 0)
            {
                return;
            }

            var points = new List<IntPoint>(lineCount * 6);
            _blineWidth = new double[lineCount];
            for (var i = 0; i < lineCount; ++i)
            {
                var line = Lines[i];
                points.Add(line.Left.StartPoint);
                points.Add(line.Left.EndPoint);
                points.Add(line.Center.StartPoint);
                points.Add(line.Center.EndPoint);
                points.Add(line.Right.StartPoint);
                points.Add(line.Right.EndPoint);
                _blineWidth[i] = line.Width;
            }

            _normalizePoints = PixelPointNormalize.Normalize(points, bounds);
            _isNormalized = true;
        }

        /// <summary>
        /// After the header come two doubles per point and one double per line width. With
        /// statistics, these follow: a count and ints for BLineWidth, a count and doubles for
        /// AreaPeaks, the same for DistPeaks, and 13 scalar doubles in the order written below.
        /// </summary>
        public byte[] ToBytes()
        {
            // With no lines and no cache, the result is an empty array instead of a header with
            // zero lines.
            if (BLineCount == 0 && !_isNormalized)
            {
                return Array.Empty<byte>();
            }

            if (!_isNormalized)
            {
                Normalize();
            }

            if (_normalizePoints == null)
            {
                return Array.Empty<byte>();
            }

            // The count comes from the cached widths, not Lines, so an object loaded by FromBytes
            // serializes back in full.
            var lineCount = _blineWidth.Length;
            var pointCount = lineCount * 6;
            var hasStatistics = BLineWidth.Count > 0;
            // Example: one line gives 11 + 8*6*2 + 8 = 115 bytes. With 2 widths, 3 area peaks and
            // 0 distance peaks, the statistics add 12 + 28 + 4 + 104 = 148, for a total of 263.
            var length = HeaderLength + 8 * pointCount * 2 + lineCount * 8;
            if (hasStatistics)
            {
                length += 4 + 4 * BLineWidth.Count
                        + 4 + 8 * AreaPeaks.Count
                        + 4 + 8 * DistPeaks.Count
                        + 13 * 8;
            }

            // The MemoryStream wraps this fixed buffer and cannot grow, so length must match the
            // writes exactly: writing past it throws, and any surplus stays as trailing zero
            // bytes.
            var buffer = new byte[length];
            using (var stream = new MemoryStream(buffer))
            using (var writer = new BinaryWriter(stream))
            {
                // The write order must mirror the reads in FromBytes field by field.
                writer.Write(Version);
                writer.Write(hasStatistics);
                writer.Write(lineCount);
                writer.Write(VerticalReverse);
                writer.Write(LateralReverse);
                for (var i = 0; i < pointCount; ++i)
                {
                    writer.Write(_normalizePoints[i, 0]);
                    writer.Write(_normalizePoints[i, 1]);
                }

                for (var i = 0; i < lineCount; ++i)
                {
                    writer.Write(_blineWidth[i]);
                }

                if (hasStatistics)
                {
                    writer.Write(BLineWidth.Count);
                    foreach (var width in BLineWidth)
                    {
                        writer.Write(width);
                    }

                    writer.Write(AreaPeaks.Count);
                    foreach (var peak in AreaPeaks)
                    {
                        writer.Write(peak);
                    }

                    writer.Write(DistPeaks.Count);
                    foreach (var peak in DistPeaks)
                    {
                        writer.Write(peak);
                    }

                    writer.Write(Area);
                    writer.Write(MeanArea);
                    writer.Write(MaxArea);
                    writer.Write(MinArea);
                    writer.Write(StdArea);
                    writer.Write(MeanDist);
                    writer.Write(MaxDist);
                    writer.Write(MinDist);
                    writer.Write(StdDist);
                    writer.Write(MeanPeakV);
                    writer.Write(MaxPeakV);
                    writer.Write(MinPeakV);
                    writer.Write(StdPeakV);
                }
            }

            return buffer;
        }

        /// <summary>
        /// Returns null for null data, for data shorter than the header, or for a line count that
        /// is negative or larger than the remaining bytes allow.
        /// </summary>
        public static BLineDataInfo FromBytes(byte[] data)
        {
            if (data == null || data.Length < HeaderLength)
            {
                return null;
            }

            using (var stream = new MemoryStream(data))
            using (var reader = new BinaryReader(stream))
            {
                var version = reader.ReadInt32();
                var hasStatistics = reader.ReadBoolean();
                var lineCount = reader.ReadInt32();
                var verticalReverse = reader.ReadBoolean();
                var lateralReverse = reader.ReadBoolean();
                // Each line needs 6 points * 2 doubles * 8 bytes + 8 width bytes = 104 bytes, so 2
                // lines need 208 bytes after the header. The long cast keeps a huge count from
                // overflowing int.
                if (lineCount < 0 || (long)lineCount * (6 * 2 * 8 + 8) > stream.Length - stream.Position)
                {
                    return null;
                }

                var pointCount = lineCount * 6;

                // Lines stays empty and Bounds keeps its default value.
                var result = new BLineDataInfo(new List<BLine>())
                {
                    VerticalReverse = verticalReverse,
                    LateralReverse = lateralReverse,
                    Version = version
                };

                var points = new double[pointCount, 2];
                for (var i = 0; i < pointCount; ++i)
                {
                    points[i, 0] = reader.ReadDouble();
                    points[i, 1] = reader.ReadDouble();
                }
                result._normalizePoints = points;

                var widths = new double[lineCount];
                for (var i = 0; i < lineCount; ++i)
                {
                    widths[i] = reader.ReadDouble();
                }
                result._blineWidth = widths;

                // The statistics counts are not checked against the remaining length, so data that
                // ends early makes the BinaryReader throw EndOfStreamException.
                if (hasStatistics)
                {
                    var widthCount = reader.ReadInt32();
                    for (var i = 0; i < widthCount; ++i)
                    {
                        result.BLineWidth.Add(reader.ReadInt32());
                    }

                    var areaPeakCount = reader.ReadInt32();
                    for (var i = 0; i < areaPeakCount; ++i)
                    {
                        result.AreaPeaks.Add(reader.ReadDouble());
                    }

                    var distPeakCount = reader.ReadInt32();
                    for (var i = 0; i < distPeakCount; ++i)
                    {
                        result.DistPeaks.Add(reader.ReadDouble());
                    }

                    result.Area = reader.ReadDouble();
                    result.MeanArea = reader.ReadDouble();
                    result.MaxArea = reader.ReadDouble();
                    result.MinArea = reader.ReadDouble();
                    result.StdArea = reader.ReadDouble();
                    result.MeanDist = reader.ReadDouble();
                    result.MaxDist = reader.ReadDouble();
                    result.MinDist = reader.ReadDouble();
                    result.StdDist = reader.ReadDouble();
                    result.MeanPeakV = reader.ReadDouble();
                    result.MaxPeakV = reader.ReadDouble();
                    result.MinPeakV = reader.ReadDouble();
                    result.StdPeakV = reader.ReadDouble();
                }

                // Marking the cache valid stops ToBytes and Transform from calling Normalize on
                // the empty Lines.
                result._isNormalized = true;
                return result;
            }
        }

        /// <summary>
        /// Rebuilds pixel lines inside the given bounds, flipping the normalized points as needed.
        /// It returns null for null input, zero-sized bounds or a source with no normalized data,
        /// and it may build and keep the normalized cache on the source object itself.
        /// </summary>
        public static BLineDataInfo Transform(BLineDataInfo bLineData, IntRect bounds, bool verticalReverse, bool lateralReverse)
        {
            if (bLineData == null || bounds.Width == 0 || bounds.Height == 0)
            {
                return null;
            }

            if (!bLineData._isNormalized)
            {
                bLineData.Normalize();
            }

            if (bLineData._normalizePoints == null)
            {
                return null;
            }

            // A flip is applied only when the requested flag differs from the stored one. For
            // example, stored VerticalReverse true and requested false flips vertically, while
            // requested true does not.
            var needVerticalReverse = verticalReverse != bLineData.VerticalReverse;
            var needLateralReverse = lateralReverse != bLineData.LateralReverse;
            var normalizePoints = PixelPointNormalize.Reverse(bLineData._normalizePoints, needVerticalReverse, needLateralReverse);
            var points = PixelPointNormalize.ConvertToPoints(normalizePoints, bounds);
            // Under a lateral flip the per-line widths are reversed; otherwise they are copied
            // into a new array.
            var widths = needLateralReverse
                ? bLineData._blineWidth.Reverse().ToArray()
                : bLineData._blineWidth.ToArray();

            var lines = new List<BLine>();
            // Every six consecutive points form one line, in the same left, center, right order
            // that Normalize used.
            for (var i = 0; i < points.Count / 6; ++i)
            {
                var offset = i * 6;
                var line = new BLine();
                line.Left.StartPoint = points[offset];
                line.Left.EndPoint = points[offset + 1];
                line.Center.StartPoint = points[offset + 2];
                line.Center.EndPoint = points[offset + 3];
                line.Right.StartPoint = points[offset + 4];
                line.Right.EndPoint = points[offset + 5];
                line.Width = widths[i];
                lines.Add(line);
            }

            var result = new BLineDataInfo(lines)
            {
                VerticalReverse = verticalReverse,
                LateralReverse = lateralReverse,
                Bounds = bounds,
                Version = bLineData.Version
            };
            // The result keeps the flipped normalized points as its cache, matching its new
            // reverse flags, so it can be serialized without normalizing again.
            result._normalizePoints = normalizePoints;
            result._blineWidth = widths;
            result._isNormalized = true;
            result.Area = bLineData.Area;
            result.MeanArea = bLineData.MeanArea;
            result.MaxArea = bLineData.MaxArea;
            result.MinArea = bLineData.MinArea;
            result.StdArea = bLineData.StdArea;
            result.MeanDist = bLineData.MeanDist;
            result.MaxDist = bLineData.MaxDist;
            result.MinDist = bLineData.MinDist;
            result.StdDist = bLineData.StdDist;
            result.MeanPeakV = bLineData.MeanPeakV;
            result.MaxPeakV = bLineData.MaxPeakV;
            result.MinPeakV = bLineData.MinPeakV;
            result.StdPeakV = bLineData.StdPeakV;
            result.BLineWidth.AddRange(bLineData.BLineWidth);
            result.AreaPeaks.AddRange(bLineData.AreaPeaks);
            result.DistPeaks.AddRange(bLineData.DistPeaks);
            // Under a lateral flip the three statistics lists are reversed too; the scalar
            // statistics are copied unchanged.
            if (needLateralReverse)
            {
                result.BLineWidth.Reverse();
                result.AreaPeaks.Reverse();
                result.DistPeaks.Reverse();
            }

            return result;
        }
    }
}
