// Stand-in for Emgu CV's CvInvoke (OpenCV's functions) and its point vectors (Emgu.CV.Util): the calls the carotid display
// makes, done plainly on one 8-bit channel: thresholds, 3x3 median, histogram equalisation, 2D filtering, a gradient
// edge map with hysteresis, outer contours of 8-connected regions, affine warps, flips, rotations, resizes, and
// reading or decoding an image as grey.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;

namespace Emgu.CV
{
    internal static class Pixels
    {
        public static byte Saturate(double v) => (byte)Math.Max(0, Math.Min(255, Math.Round(v)));

        public static IPlane Plane(object array) => array as IPlane ?? throw new NotSupportedException("Array type not supported: " + array);

        public static byte At(byte[] d, int rows, int cols, int y, int x)
        {
            // Borders repeat the nearest pixel.
            y = Math.Max(0, Math.Min(rows - 1, y));
            x = Math.Max(0, Math.Min(cols - 1, x));
            return d[y * cols + x];
        }

        public static double Bilinear(byte[] d, int rows, int cols, double y, double x)
        {
            if (x < 0 || y < 0 || x > cols - 1 || y > rows - 1)
            {
                return 0;
            }

            int x0 = (int)x, y0 = (int)y;
            double fx = x - x0, fy = y - y0;
            return (1 - fy) * ((1 - fx) * At(d, rows, cols, y0, x0) + fx * At(d, rows, cols, y0, x0 + 1))
                   + fy * ((1 - fx) * At(d, rows, cols, y0 + 1, x0) + fx * At(d, rows, cols, y0 + 1, x0 + 1));
        }
    }

    public static class CvInvoke
    {
        private static void Map(IInputArray src, IOutputArray dst, Func<byte, byte> f)
        {
            var s = Pixels.Plane(src);
            var d = s.Read();
            for (var i = 0; i < d.Length; i++)
            {
                d[i] = f(d[i]);
            }

            Pixels.Plane(dst).Write(d, s.Rows, s.Cols);
        }

        public static double Threshold(IInputArray src, IOutputArray dst, double threshold, double maxValue, ThresholdType thresholdType)
        {
            var max = Pixels.Saturate(maxValue);
            Map(src, dst, v =>
            {
                var above = v > threshold;
                switch (thresholdType)
                {
                    case ThresholdType.Binary: return above ? max : (byte)0;
                    case ThresholdType.BinaryInv: return above ? (byte)0 : max;
                    case ThresholdType.Trunc: return above ? Pixels.Saturate(threshold) : v;
                    case ThresholdType.ToZero: return above ? v : (byte)0;
                    // Flags other than the four cases above, such as Otsu alone or combined with
                    // Binary, fall through to here and act as ToZeroInv, whereas OpenCV would pick
                    // the threshold by Otsu's method.
                    default: return above ? (byte)0 : v;
                }
            });
            // The given threshold is always returned, whereas OpenCV returns the threshold it
            // computed when Otsu or Triangle is requested.
            return threshold;
        }

        public static void cvConvertScale(IInputArray src, IOutputArray dst, double scale, double shift)
        {
            Map(src, dst, v => Pixels.Saturate(v * scale + shift));
        }

        public static void EqualizeHist(IInputArray src, IOutputArray dst)
        {
            var d = Pixels.Plane(src).Read();
            var cdf = new int[256];
            foreach (var v in d)
            {
                cdf[v]++;
            }

            for (var i = 1; i < 256; i++)
            {
                cdf[i] += cdf[i - 1];
            }

            var min = cdf.FirstOrDefault(c => c > 0);
            var total = d.Length;
            Map(src, dst, v => total == min ? v : Pixels.Saturate(255.0 * (cdf[v] - min) / (total - min)));
        }

        public static void MedianBlur(IInputArray src, IOutputArray dst, int ksize)
        {
            var s = Pixels.Plane(src);
            var d = s.Read();
            var r = new byte[d.Length];
            var half = ksize / 2;
            var window = new List<byte>(ksize * ksize);
            for (var y = 0; y < s.Rows; y++)
            {
                for (var x = 0; x < s.Cols; x++)
                {
                    window.Clear();
                    for (var dy = -half; dy <= half; dy++)
                    for (var dx = -half; dx <= half; dx++)
                        window.Add(Pixels.At(d, s.Rows, s.Cols, y + dy, x + dx));
                    window.Sort();
                    r[y * s.Cols + x] = window[window.Count / 2];
                }
            }

            Pixels.Plane(dst).Write(r, s.Rows, s.Cols);
        }

        public static void Filter2D(IInputArray src, IOutputArray dst, IInputArray kernel, Point anchor, double delta = 0, BorderType borderType = BorderType.Default)
        {
            var k = (Matrix<float>)kernel;
            var s = Pixels.Plane(src);
            var d = s.Read();
            var r = new byte[d.Length];
            int ax = anchor.X < 0 ? k.Cols / 2 : anchor.X, ay = anchor.Y < 0 ? k.Rows / 2 : anchor.Y;
            for (var y = 0; y < s.Rows; y++)
            {
                for (var x = 0; x < s.Cols; x++)
                {
                    double sum = delta;
                    for (var ky = 0; ky < k.Rows; ky++)
                    for (var kx = 0; kx < k.Cols; kx++)
                        sum += k[ky, kx] * Pixels.At(d, s.Rows, s.Cols, y + ky - ay, x + kx - ax);
                    r[y * s.Cols + x] = Pixels.Saturate(sum);
                }
            }

            Pixels.Plane(dst).Write(r, s.Rows, s.Cols);
        }

        /// <summary>Edges where the Sobel gradient reaches threshold2, grown along pixels that reach threshold1.</summary>
        public static void Canny(IInputArray image, IOutputArray edges, double threshold1, double threshold2, int apertureSize = 3, bool l2Gradient = false)
        {
            // apertureSize is ignored and the gradient is always a 3x3 Sobel; there is also no
            // non-maximum suppression, so edges come out thicker than OpenCV's one-pixel-wide
            // ones.
            var s = Pixels.Plane(image);
            var d = s.Read();
            int rows = s.Rows, cols = s.Cols;
            var mag = new double[d.Length];
            for (var y = 0; y < rows; y++)
            {
                for (var x = 0; x < cols; x++)
                {
                    double gx = Pixels.At(d, rows, cols, y - 1, x + 1) + 2 * Pixels.At(d, rows, cols, y, x + 1) + Pixels.At(d, rows, cols, y + 1, x + 1)
                                - Pixels.At(d, rows, cols, y - 1, x - 1) - 2 * Pixels.At(d, rows, cols, y, x - 1) - Pixels.At(d, rows, cols, y + 1, x - 1);
                    double gy = Pixels.At(d, rows, cols, y + 1, x - 1) + 2 * Pixels.At(d, rows, cols, y + 1, x) + Pixels.At(d, rows, cols, y + 1, x + 1)
                                - Pixels.At(d, rows, cols, y - 1, x - 1) - 2 * Pixels.At(d, rows, cols, y - 1, x) - Pixels.At(d, rows, cols, y - 1, x + 1);
                    mag[y * cols + x] = l2Gradient ? Math.Sqrt(gx * gx + gy * gy) : Math.Abs(gx) + Math.Abs(gy);
                }
            }

            double low = Math.Min(threshold1, threshold2), high = Math.Max(threshold1, threshold2);
            var r = new byte[d.Length];
            var stack = new Stack<int>(Enumerable.Range(0, d.Length).Where(i => mag[i] >= high));
            while (stack.Count > 0)
            {
                var i = stack.Pop();
                if (r[i] != 0)
                {
                    continue;
                }

                r[i] = 255;
                int y = i / cols, x = i % cols;
                for (var dy = -1; dy <= 1; dy++)
                for (var dx = -1; dx <= 1; dx++)
                {
                    int ny = y + dy, nx = x + dx;
                    if (ny >= 0 && ny < rows && nx >= 0 && nx < cols && r[ny * cols + nx] == 0 && mag[ny * cols + nx] >= low)
                        stack.Push(ny * cols + nx);
                }
            }

            Pixels.Plane(edges).Write(r, rows, cols);
        }

        public static Rectangle BoundingRectangle(IInputArray points)
        {
            var p = ((VectorOfPoint)points).ToArray();
            if (p.Length == 0)
            {
                return Rectangle.Empty;
            }

            int minX = p.Min(q => q.X), minY = p.Min(q => q.Y);
            return new Rectangle(minX, minY, p.Max(q => q.X) - minX + 1, p.Max(q => q.Y) - minY + 1);
        }

        /// <summary>The polygon's area (shoelace formula); signed when oriented.</summary>
        public static double ContourArea(IInputArray contour, bool oriented = false)
        {
            var p = ((VectorOfPoint)contour).ToArray();
            double a = 0;
            for (var i = 0; i < p.Length; i++)
            {
                var q = p[(i + 1) % p.Length];
                a += (double)p[i].X * q.Y - (double)q.X * p[i].Y;
            }

            return oriented ? a / 2 : Math.Abs(a) / 2;
        }

        /// <summary>The outer boundary of each 8-connected region of non-zero pixels, traced clockwise (Moore neighbours).</summary>
        public static void FindContours(IInputOutputArray image, IOutputArray contours, IOutputArray hierarchy, RetrType mode, ChainApproxMethod method, Point offset = default(Point))
        {
            // mode and method are ignored and hierarchy is never written: only outer boundaries
            // are found and every boundary pixel is kept, unlike OpenCV, where ChainApproxSimple
            // compresses straight runs to their end points.
            var s = Pixels.Plane(image);
            var d = s.Read();
            int rows = s.Rows, cols = s.Cols;
            var label = new int[d.Length];
            var result = (VectorOfVectorOfPoint)contours;
            int[] ox = { 1, 1, 0, -1, -1, -1, 0, 1 }, oy = { 0, 1, 1, 1, 0, -1, -1, -1 };
            bool On(int y, int x) => y >= 0 && y < rows && x >= 0 && x < cols && d[y * cols + x] != 0;
            var n = 0;
            for (var i = 0; i < d.Length; i++)
            {
                if (d[i] == 0 || label[i] != 0)
                {
                    continue;
                }

                n++;
                var stack = new Stack<int>();
                stack.Push(i);
                label[i] = n;
                while (stack.Count > 0)
                {
                    var j = stack.Pop();
                    for (var k = 0; k < 8; k++)
                    {
                        int ny = j / cols + oy[k], nx = j % cols + ox[k];
                        if (On(ny, nx) && label[ny * cols + nx] == 0)
                        {
                            label[ny * cols + nx] = n;
                            stack.Push(ny * cols + nx);
                        }
                    }
                }

                var start = new Point(i % cols, i / cols);
                var contour = new List<Point> { start };
                Point cur = start;
                var dir = 7;
                for (var guard = 0; guard < 4 * d.Length; guard++)
                {
                    var found = false;
                    for (var k = 0; k < 8; k++)
                    {
                        var nd = (dir + 6 + k) % 8;
                        if (On(cur.Y + oy[nd], cur.X + ox[nd]))
                        {
                            cur = new Point(cur.X + ox[nd], cur.Y + oy[nd]);
                            dir = nd;
                            found = true;
                            break;
                        }
                    }

                    if (!found || cur == start)
                    {
                        break;
                    }

                    contour.Add(cur);
                }

                result.Push(new VectorOfPoint(contour.Select(p => new Point(p.X + offset.X, p.Y + offset.Y)).ToArray()));
            }
        }

        public static void GetRotationMatrix2D(PointF center, double angle, double scale, IOutputArray mapMatrix)
        {
            var m = (Matrix<double>)mapMatrix;
            var a = angle * Math.PI / 180;
            double alpha = scale * Math.Cos(a), beta = scale * Math.Sin(a);
            m[0, 0] = alpha;
            m[0, 1] = beta;
            m[0, 2] = (1 - alpha) * center.X - beta * center.Y;
            m[1, 0] = -beta;
            m[1, 1] = alpha;
            m[1, 2] = beta * center.X + (1 - alpha) * center.Y;
        }

        public static void WarpAffine(IInputArray src, IOutputArray dst, IInputArray mapMatrix, Size dsize, Inter interMethod = Inter.Linear)
        {
            // interMethod is ignored, and sampling is always bilinear.
            var m = (Matrix<double>)mapMatrix;
            double a = m[0, 0], b = m[0, 1], c = m[0, 2], e = m[1, 0], f = m[1, 1], g = m[1, 2];
            var det = a * f - b * e;
            var s = Pixels.Plane(src);
            var d = s.Read();
            var r = new byte[dsize.Width * dsize.Height];
            for (var y = 0; y < dsize.Height; y++)
            {
                for (var x = 0; x < dsize.Width; x++)
                {
                    double dx = x - c, dy = y - g;
                    double sx = (f * dx - b * dy) / det, sy = (-e * dx + a * dy) / det;
                    r[y * dsize.Width + x] = Pixels.Saturate(Pixels.Bilinear(d, s.Rows, s.Cols, sy, sx));
                }
            }

            Pixels.Plane(dst).Write(r, dsize.Height, dsize.Width);
        }

        public static void Resize(IInputArray src, IOutputArray dst, Size dsize, double fx = 0, double fy = 0, Inter interpolation = Inter.Linear)
        {
            // fx, fy and interpolation are ignored, so dsize must give the size, whereas OpenCV
            // computes the size from fx and fy when dsize is empty.
            var s = Pixels.Plane(src);
            var d = s.Read();
            var r = new byte[dsize.Width * dsize.Height];
            for (var y = 0; y < dsize.Height; y++)
            {
                for (var x = 0; x < dsize.Width; x++)
                {
                    double sy = Math.Min(s.Rows - 1, (y + 0.5) * s.Rows / dsize.Height - 0.5), sx = Math.Min(s.Cols - 1, (x + 0.5) * s.Cols / dsize.Width - 0.5);
                    r[y * dsize.Width + x] = Pixels.Saturate(Pixels.Bilinear(d, s.Rows, s.Cols, Math.Max(0, sy), Math.Max(0, sx)));
                }
            }

            Pixels.Plane(dst).Write(r, dsize.Height, dsize.Width);
        }

        public static void Flip(IInputArray src, IOutputArray dst, FlipType flipType)
        {
            var s = Pixels.Plane(src);
            var d = s.Read();
            var r = new byte[d.Length];
            for (var y = 0; y < s.Rows; y++)
            {
                for (var x = 0; x < s.Cols; x++)
                {
                    var ty = flipType == FlipType.Horizontal ? y : s.Rows - 1 - y;
                    var tx = flipType == FlipType.Vertical ? x : s.Cols - 1 - x;
                    r[ty * s.Cols + tx] = d[y * s.Cols + x];
                }
            }

            Pixels.Plane(dst).Write(r, s.Rows, s.Cols);
        }

        public static void Rotate(IInputArray src, IOutputArray dst, RotateFlags rotateCode)
        {
            var s = Pixels.Plane(src);
            var d = s.Read();
            var turned = rotateCode != RotateFlags.Rotate180;
            int rows = turned ? s.Cols : s.Rows, cols = turned ? s.Rows : s.Cols;
            var r = new byte[d.Length];
            for (var y = 0; y < s.Rows; y++)
            {
                for (var x = 0; x < s.Cols; x++)
                {
                    int ty, tx;
                    switch (rotateCode)
                    {
                        case RotateFlags.Rotate180: ty = s.Rows - 1 - y; tx = s.Cols - 1 - x; break;
                        case RotateFlags.Rotate90Clockwise: ty = x; tx = s.Rows - 1 - y; break;
                        default: ty = s.Cols - 1 - x; tx = y; break;
                    }

                    r[ty * cols + tx] = d[y * s.Cols + x];
                }
            }

            Pixels.Plane(dst).Write(r, rows, cols);
        }

        public static void Imdecode(byte[] buf, ImreadModes loadType, Mat dst)
        {
            // loadType is ignored and the result is always grey; data that System.Drawing cannot
            // read throws here, whereas OpenCV leaves dst empty.
            using (var ms = new MemoryStream(buf))
            using (var bitmap = new Bitmap(ms))
            {
                ((IPlane)dst).Write(BitmapHelper.ToGray(bitmap), bitmap.Height, bitmap.Width);
            }
        }

        public static Mat Imread(string filename, ImreadModes loadType = ImreadModes.Color)
        {
            var mat = new Mat();
            // A file that cannot be read throws here, whereas OpenCV's imread returns an empty
            // Mat.
            Imdecode(File.ReadAllBytes(filename), loadType, mat);
            return mat;
        }
    }
}

namespace Emgu.CV.Util
{
    public class VectorOfPoint : IInputOutputArray, IDisposable
    {
        private readonly List<Point> _points = new List<Point>();

        public VectorOfPoint()
        {
        }

        public VectorOfPoint(Point[] values)
        {
            _points.AddRange(values);
        }

        public int Size => _points.Count;

        public Point this[int index] => _points[index];

        public void Push(Point[] value) => _points.AddRange(value);

        public Point[] ToArray() => _points.ToArray();

        public void Dispose()
        {
        }
    }

    public class VectorOfVectorOfPoint : IInputOutputArray, IDisposable
    {
        private readonly List<VectorOfPoint> _vectors = new List<VectorOfPoint>();

        public int Size => _vectors.Count;

        public VectorOfPoint this[int index] => _vectors[index];

        public void Push(VectorOfPoint value) => _vectors.Add(value);

        public void Dispose()
        {
        }
    }
}
