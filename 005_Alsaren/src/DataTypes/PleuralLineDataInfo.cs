/*
 * Holds a detected pleural line as pixel points plus expand points and per-line lengths, and
 * converts it to a compact byte form and back. Pixel points are normalized against Bounds once and
 * cached in two double arrays. Those arrays, not the point lists, are what ToBytes writes,
 * FromBytes restores and Transform remaps. Transform flips the cached arrays to the requested
 * orientation and turns them into pixel points for new bounds, so data read by FromBytes only gets
 * pixel points back through Transform. The orientation flags and Version travel with the arrays
 * through ToBytes, FromBytes, the copy constructor and Transform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Alsaren.Infrastructure.DataTypes;
using System.Diagnostics;
using Alsaren.Infrastructure;


namespace Alsaren.DataTypes
{
    /// <summary>
    /// 离胸壁的像素距离
    /// </summary>
    public class PleuralLinePoint
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int TopBorderY { get; set; }
        public int BottomBorderY { get; set; }
        /// <summary>
        /// Absolute value, so the result does not depend on which border lies higher; TopBorderY 40
        /// with BottomBorderY 52 gives 12, and so does 52 with 40.
        /// </summary>
        public int Thickness => Math.Abs(BottomBorderY - TopBorderY); // 1A和1B对应相减值

        public PleuralLinePoint() { }

        public PleuralLinePoint(int x, int y, int topBorderY, int bottomBorderY)
        {
            X = x;
            Y = y;
            TopBorderY = topBorderY;
            BottomBorderY = bottomBorderY;
        }

        /// <summary>
        /// Returns a new point with the same four int values, so changing the copy leaves the
        /// original untouched.
        /// </summary>
        public PleuralLinePoint Clone()
        {
            return new PleuralLinePoint(X,Y,TopBorderY,BottomBorderY);
        }

        public override string ToString()
        {
            return $"({X},{Y},{TopBorderY},{BottomBorderY})";
        }
    }

    /// <summary>
    /// Points and ExpandPoints are the pixel-space view and the normalized arrays the
    /// bounds-independent view; which of them is filled depends on how the instance was built.
    /// </summary>
    public class PleuralLineDataInfo
    {
        public List<IntPoint> ExpandPoints { get; }

        public int MaxThicknessPosition { get; }//厚度最大的区间

        /// <summary>
        /// Taken from the constructor argument: FromBytes passes 0 and Transform passes depth
        /// divided by the new bounds height, because this value is not part of the byte form.
        /// </summary>
        public double ThicknessInCmPerPixel { get; }
        public List<PleuralLinePoint> Points { get; }//胸膜线点

        /// <summary>
        /// Written after the point data by ToBytes, and put in reverse order by Transform when the
        /// horizontal orientation changes.
        /// </summary>
        public List<int> EachLineLength { get; }

        /// <summary>
        /// Rectangle the pixel points are normalized against; Normalize does nothing while its
        /// width or height is 0. It is not serialized, so FromBytes leaves it at its default.
        /// </summary>
        public IntRect Bounds { get; set; }

        public bool LateralReverse { get; set; }

        public bool VerticalReverse { get; set; }

        /// <summary>
        /// Starts at 1 in the parameterless constructor; otherwise it is copied from the source
        /// object or read from the byte header.
        /// </summary>
        public int Version { get; private set; }

        /// <summary>
        /// Stored in the header as a double; Transform divides it by the target bounds height.
        /// </summary>
        private readonly double _depth;
        /// <summary>
        /// Holds four columns per pleural point, and _normalizeThicknessPoints below holds two per
        /// expand point; ToBytes and FromBytes depend on these widths.
        /// </summary>
        private double[,] _normalizePoints;
        private double[,] _normalizeThicknessPoints;

        /// <summary>
        /// Once true, Normalize returns at once, so later changes to Points, ExpandPoints or Bounds
        /// do not reach the cached arrays.
        /// </summary>
        private bool _isNormalized;
        private static readonly bool _lungAiDebug;
        /// <summary>
        /// Five int32 values (Version, pLen, tLen, MaxThicknessPosition, elLen), one double and two
        /// booleans as BinaryWriter writes them: 20 + 8 + 2 = 30 bytes.
        /// </summary>
        private const int HeaderLength = 30;
        static PleuralLineDataInfo()
        {
            // Read once for the type from the LungAI section, with false as the default; it gates
            // Dump.
            _lungAiDebug = ResourceManager.GetValue("LungAI", "Debug", false);
        }

        //Empty
        public PleuralLineDataInfo()
        {
            ExpandPoints = new List<IntPoint>();
            Points = new List<PleuralLinePoint>();
            EachLineLength = new List<int>();
            MaxThicknessPosition = 0;
            ThicknessInCmPerPixel = 0;
            Version = 1;
        }


        /// <summary>
        /// Chains to the parameterless constructor so the lists exist before AddRange copies the
        /// given elements; the normalized cache stays empty unless an object initializer sets it,
        /// as FromBytes and Transform do.
        /// </summary>
        public PleuralLineDataInfo(List<PleuralLinePoint> points, List<IntPoint> expandPoints, int maxThicknessPosition, double depth, double thicknessInCmPerPixel, int[] eachLineLength) : this()
        {
            _depth = depth;
            Points.AddRange(points);
            ExpandPoints.AddRange(expandPoints);
            MaxThicknessPosition = maxThicknessPosition;
            ThicknessInCmPerPixel = thicknessInCmPerPixel;//与深度像素比值
            EachLineLength.AddRange(eachLineLength);
        }

        /// <summary>
        /// List contents are copied by reference, so both objects share the same PleuralLinePoint
        /// instances. The normalized arrays are copied too, so data read by FromBytes survives.
        /// </summary>
        public PleuralLineDataInfo(PleuralLineDataInfo other) : this()
        {            
            Points.AddRange(other.Points);
            ExpandPoints.AddRange(other.ExpandPoints);
            MaxThicknessPosition = other.MaxThicknessPosition;
            ThicknessInCmPerPixel = other.ThicknessInCmPerPixel;
            EachLineLength.AddRange(other.EachLineLength);
            Bounds = other.Bounds;
            _depth = other._depth;
            VerticalReverse = other.VerticalReverse;
            LateralReverse = other.LateralReverse;
            Version = other.Version;
            _normalizePoints = other._normalizePoints;
            _normalizeThicknessPoints = other._normalizeThicknessPoints;
            _isNormalized = other._isNormalized;
        }

        private void Normalize()
        {
            // Returns early when bounds have zero size or there are no pleural points, even if
            // expand points exist; callers see this as null cached arrays.
            if (_isNormalized)
            {
                return;
            }

            int pLen = Points.Count;

            var bounds = Bounds;
            if (bounds.Width == 0 || bounds.Height == 0 || pLen == 0)
            {
                return;
            }

            _normalizePoints = PixelPointNormalize.Normalize(Points, bounds);
            _normalizeThicknessPoints = PixelPointNormalize.Normalize(ExpandPoints, bounds);

            // 厚度点也进行归一化处理

            _isNormalized = true;
            // Logs only after a normalization that went through, and only when LungAI debug is on.
            Dump();
        }

        /// <summary>
        /// Returns an empty array when there is nothing to write, null when normalization could not
        /// run, and otherwise an exact-size buffer; 3 pleural points, 2 expand points and 1 line
        /// length need 30 + 96 + 32 + 4 = 162 bytes.
        /// </summary>
        public byte[] ToBytes()
        {
            // Also checks _isNormalized so that an instance from FromBytes, whose point lists are
            // empty, still writes its cached arrays.
            if (ExpandPoints.Count == 0 && Points.Count == 0 && !_isNormalized)
            {
                return Array.Empty<byte>();
            }

            if (!_isNormalized)
            {
                Normalize();
            }

            if (_normalizePoints == null || _normalizeThicknessPoints == null)
            {
                return null;
            }


            int tLen = _normalizeThicknessPoints.GetLength(0);
            int pLen = _normalizePoints.GetLength(0);
            var elLen = EachLineLength.Count;
            // Each pleural row is four 8-byte doubles, each expand row two, and each line length a
            // 4-byte int. The MemoryStream wraps this fixed buffer and cannot grow, so the size
            // must match what is written.
            byte[] buffer = new byte[HeaderLength + tLen * 8 * 2 + pLen * 8 * 4 + elLen * 4];

            using (var ms = new MemoryStream(buffer))
            {
                using (var bw = new BinaryWriter(ms))
                {
                    // 头30字节
                    bw.Write(Version);// int
                    bw.Write(pLen);// int
                    bw.Write(tLen);// int
                    bw.Write(MaxThicknessPosition);// int
                    bw.Write(_depth);// double
                    bw.Write(elLen);// int
                    bw.Write(VerticalReverse);// bool
                    bw.Write(LateralReverse);// bool
                    // 胸膜线，expand线
                    // 两种类型依次顺序输出
                    for (int i = 0; i < pLen; i++)
                    {
                        bw.Write(_normalizePoints[i, 0]);
                        bw.Write(_normalizePoints[i, 1]);
                        bw.Write(_normalizePoints[i, 2]);
                        bw.Write(_normalizePoints[i, 3]);
                    }
                    for (int i = 0; i < tLen; i++)
                    {
                        bw.Write(_normalizeThicknessPoints[i, 0]);
                        bw.Write(_normalizeThicknessPoints[i, 1]);
                    }

                    for (int el = 0; el < elLen; el++)
                    {
                        bw.Write(EachLineLength[el]);
                    }
                }
            }

            return buffer;
        }

        /// <summary>
        /// Returns null for null input, input shorter than the header, negative counts, or a body
        /// too short for the counts; extra trailing bytes are ignored.
        /// </summary>
        public static PleuralLineDataInfo FromBytes(byte[] data)
        {
            if (data == null || data.Length < HeaderLength)
            {
                return null;
            }

            using (var ms = new MemoryStream(data))
            {
                using (var br = new BinaryReader(ms))
                {
                    // 头30字节
                    var version = br.ReadInt32();
                    var pLen = br.ReadInt32();
                    var tLen = br.ReadInt32();
                    var maxThicknessPosition = br.ReadInt32();

                    var depth = br.ReadDouble();
                    var elLen = br.ReadInt32();
                    var readVerticalReverse = br.ReadBoolean();
                    var readLateralReverse = br.ReadBoolean();

                    if (pLen < 0 || tLen < 0 || elLen < 0)
                    {
                        return null;
                    }

                    // Computed as long so large counts from a corrupt header cannot overflow int;
                    // pLen 3, tLen 2 and elLen 1 need 96 + 32 + 4 = 132 bytes after the header.
                    long requiredLength = (long)pLen * 8 * 4 + (long)tLen * 8 * 2 + (long)elLen * 4;
                    if (requiredLength > data.Length - HeaderLength)
                    {
                        return null;
                    }

                    // 胸膜线，expand线

                    // 一种类型先顺序输出，然后根据上一种类型的数量按顺序读取下一种类型，和输出格式对应
                    var eachLineLength = new int[elLen];

                    // These lists stay empty: the restored object holds only the normalized arrays
                    // until Transform converts them to pixel points.
                    var pleuralPoints = new List<PleuralLinePoint>(pLen);
                    var expandPoints = new List<IntPoint>(tLen);
                    var tempPleuralPoints = new double[pLen, 4];
                    for (int i = 0; i < pLen; i++)
                    {
                        tempPleuralPoints[i, 0] = br.ReadDouble();
                        tempPleuralPoints[i, 1] = br.ReadDouble();
                        tempPleuralPoints[i, 2] = br.ReadDouble();
                        tempPleuralPoints[i, 3] = br.ReadDouble();
                    }
                    var tempThicknessPoints = new double[tLen, 2];
                    for (int i = 0; i < tLen; i++)
                    {
                        tempThicknessPoints[i, 0] = br.ReadDouble();
                        tempThicknessPoints[i, 1] = br.ReadDouble();
                    }
                    for (int el = 0; el < elLen; el++)
                    {
                        eachLineLength[el] = br.ReadInt32();
                    }
                    // ThicknessInCmPerPixel is not in the bytes, so 0 is passed, and Bounds stays
                    // default. The initializer fills the cache and marks it normalized, so
                    // Normalize never replaces it.
                    return new PleuralLineDataInfo
                    (
                        pleuralPoints,
                        expandPoints,
                        maxThicknessPosition,
                        depth,
                        0,
                        eachLineLength
                    )
                    {
                        VerticalReverse = readVerticalReverse,
                        LateralReverse = readLateralReverse,
                        Version = version,
                        _normalizePoints = tempPleuralPoints,
                        _normalizeThicknessPoints = tempThicknessPoints,
                        _isNormalized = true
                    };
                }
            }
        }

        /// <summary>
        /// 转换区域
        /// 水平翻转重新确定bounds，并且计算
        /// </summary>
        /// <param name="pleuralLineData"></param>
        /// <param name="bounds"></param>
        public static PleuralLineDataInfo Transform(PleuralLineDataInfo pleuralLineData, IntRect bounds, bool verticalReverse, bool lateralReverse)
        {
            // Returns null for null input, zero-size target bounds, or source data that cannot be
            // normalized.
            if (pleuralLineData == null || (bounds.Width == 0 || bounds.Height == 0))
            {
                return null;
            }
            // Normalization uses the source's own Bounds, not the target bounds.
            if (!pleuralLineData._isNormalized)
            {
                pleuralLineData.Normalize();
            }
            if (pleuralLineData._normalizePoints == null || pleuralLineData._normalizeThicknessPoints == null)
            {
                return null;
            }
            var MaxThicknessPosition = pleuralLineData.MaxThicknessPosition;
            var depth = pleuralLineData._depth;
            int[] eachLineLength = pleuralLineData.EachLineLength.ToArray();

            // The flags are compared rather than applied as given, so only a change of orientation
            // causes a flip: stored VerticalReverse true with requested false flips vertically,
            // while true with true does not.
            var reverseVertical = verticalReverse != pleuralLineData.VerticalReverse;
            var reverseLateral = lateralReverse != pleuralLineData.LateralReverse;
            var transformPleuralPoints = PixelPointNormalize.ReversePleuralLinePoint(pleuralLineData._normalizePoints, reverseVertical, reverseLateral);
            var transformThicknessPoints = PixelPointNormalize.Reverse(pleuralLineData._normalizeThicknessPoints, reverseVertical, reverseLateral);
            var transformPleuralPoint = PixelPointNormalize.ConvertToPleuralLinePoints(transformPleuralPoints, bounds);
            var transformThicknessPoint = PixelPointNormalize.ConvertToPoints(transformThicknessPoints, bounds);

            // Passed on as ThicknessInCmPerPixel; depth 4 over a bounds height of 400 gives 0.01.
            var realDepth = depth / bounds.Height;
            // Line lengths follow the horizontal order, so a lateral flip reverses them;
            // MaxThicknessPosition is passed through unchanged.
            if (reverseLateral)
            {
                eachLineLength = eachLineLength.Reverse().ToArray();
            }
            // The result stores the requested flags together with the flipped arrays, so a later
            // Transform compares against this new orientation.
            return new PleuralLineDataInfo
            (
                transformPleuralPoint,
                transformThicknessPoint,
                MaxThicknessPosition,
                depth,
                realDepth,
                eachLineLength
            )
            {
                VerticalReverse = verticalReverse,
                LateralReverse = lateralReverse,
                Bounds = bounds,
                Version = pleuralLineData.Version,
                _normalizePoints = transformPleuralPoints,
                _normalizeThicknessPoints = transformThicknessPoints,
                _isNormalized = true
            };
        }

        /// <summary>
        /// Writes bounds, depth, the ratio and every pleural point as one log entry through
        /// ForceWriteLine; expand points are not listed.
        /// </summary>
        private void Dump()
        {
            if (!_lungAiDebug)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"[Lung] PleuralLineData Bounds:({Bounds}),Depth:({_depth}),ThicknessInCmPerPixel:({ThicknessInCmPerPixel})");
            sb.Append($"Points ({Points.Count}),[");

            for (int i = 0; i < Points.Count; i++)
            {
                sb.Append($"{Points[i]}");
            }
            sb.Append("]");

            Logger.ForceWriteLine(sb.ToString());
        }


    }
}
