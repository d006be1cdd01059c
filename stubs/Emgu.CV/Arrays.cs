// Stand-in for Emgu CV's arrays: Image<TColor, TDepth>, Mat, Matrix<TDepth>, CvArray<TDepth>, ConvolutionKernelF and the
// Gray colour. Pixels are kept in managed (Image, Matrix) or unmanaged (Mat) memory as one 8-bit channel; a
// System.Drawing bitmap is read as its grey level and written as grey.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public interface IInputArray { }

    public interface IOutputArray : IInputArray { }

    public interface IInputOutputArray : IOutputArray { }

    public interface IColor { }

    /// <summary>The grey plane every array of this stand-in is read and written through (row-major bytes).</summary>
    internal interface IPlane
    {
        int Rows { get; }
        int Cols { get; }
        byte[] Read();
        void Write(byte[] data, int rows, int cols);
    }

    public abstract class CvArray<TDepth> : IInputOutputArray, IPlane, IDisposable
    {
        public abstract int Rows { get; }
        public abstract int Cols { get; }
        public int Width => Cols;
        public int Height => Rows;
        public Size Size => new Size(Cols, Rows);

        /// <summary>The pixel bytes, row by row.</summary>
        public byte[] Bytes => Read();

        internal abstract byte[] Read();
        internal abstract void Write(byte[] data, int rows, int cols);
        byte[] IPlane.Read() => Read();
        void IPlane.Write(byte[] data, int rows, int cols) => Write(data, rows, cols);
        public virtual void Dispose() { }
    }

    public class Image<TColor, TDepth> : CvArray<TDepth> where TColor : struct, IColor where TDepth : new()
    {
        public TDepth[,,] Data { get; private set; }

        public Image(int width, int height)
        {
            // Data always has one channel here, whatever TColor is, whereas Emgu gives Data one
            // plane per colour channel, such as three for Bgr.
            Data = new TDepth[height, width, 1];
        }

        public Image(Bitmap bitmap) : this(bitmap.Width, bitmap.Height)
        {
            Write(BitmapHelper.ToGray(bitmap), bitmap.Height, bitmap.Width);
        }

        public override int Rows => Data.GetLength(0);
        public override int Cols => Data.GetLength(1);

        public Bitmap Bitmap => BitmapHelper.FromGray(Read(), Rows, Cols);

        private Rectangle? _roi;

        /// <summary>The region of interest; the whole image until one is set.</summary>
        public Rectangle ROI
        {
            get => _roi ?? new Rectangle(0, 0, Cols, Rows);
            // This stub only stores the ROI, and nothing else reads it, whereas in Emgu operations
            // on the image act only on that region once it is set.
            set => _roi = value;
        }

        public Mat Mat
        {
            get
            {
                var mat = new Mat(Rows, Cols, DepthType.Cv8U, 1);
                ((IPlane)mat).Write(Read(), Rows, Cols);
                return mat;
            }
        }

        /// <summary>A new image holding the pixels of the rectangle, clipped to this image.</summary>
        public Image<TColor, TDepth> Copy(Rectangle rect)
        {
            rect.Intersect(new Rectangle(0, 0, Cols, Rows));
            var src = Read();
            var data = new byte[rect.Width * rect.Height];
            for (var y = 0; y < rect.Height; y++)
            {
                Buffer.BlockCopy(src, (rect.Y + y) * Cols + rect.X, data, y * rect.Width, rect.Width);
            }

            var result = new Image<TColor, TDepth>(rect.Width, rect.Height);
            result.Write(data, rect.Height, rect.Width);
            return result;
        }

        internal override byte[] Read()
        {
            var bytes = new byte[Rows * Cols];
            Buffer.BlockCopy(Data, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        internal override void Write(byte[] data, int rows, int cols)
        {
            if (rows != Rows || cols != Cols)
            {
                Data = new TDepth[rows, cols, 1];
            }

            Buffer.BlockCopy(data, 0, Data, 0, rows * cols);
        }
    }

    public class Matrix<TDepth> : CvArray<TDepth> where TDepth : new()
    {
        public TDepth[,] Data { get; }

        public Matrix(int rows, int cols)
        {
            Data = new TDepth[rows, cols];
        }

        public Matrix(TDepth[,] data)
        {
            Data = data;
        }

        public TDepth this[int row, int col]
        {
            get => Data[row, col];
            set => Data[row, col] = value;
        }

        public override int Rows => Data.GetLength(0);
        public override int Cols => Data.GetLength(1);

        internal double Get(int row, int col) => Convert.ToDouble(Data[row, col]);

        internal override byte[] Read()
        {
            var bytes = new byte[Rows * Cols];
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Pixels.Saturate(Get(i / Cols, i % Cols));
            }

            return bytes;
        }

        internal override void Write(byte[] data, int rows, int cols)
        {
            for (var i = 0; i < rows * cols; i++)
            {
                Data[i / cols, i % cols] = (TDepth)Convert.ChangeType(data[i], typeof(TDepth));
            }
        }
    }

    public class ConvolutionKernelF : Matrix<float>
    {
        public ConvolutionKernelF(float[,] kernel) : base(kernel)
        {
        }
    }

    /// <summary>An 8-bit single-channel matrix in unmanaged memory (DataPointer).</summary>
    public class Mat : IInputOutputArray, IPlane, IDisposable
    {
        public Mat()
        {
        }

        public Mat(int rows, int cols, DepthType type, int channels)
        {
            // The type and channels are ignored, so the buffer is always one byte per pixel,
            // unlike Emgu, where they set the element depth and the channel count.
            Allocate(rows, cols);
        }

        public Mat(Size size, DepthType type, int channels) : this(size.Height, size.Width, type, channels)
        {
        }

        public int Rows { get; private set; }
        public int Cols { get; private set; }
        public int Width => Cols;
        public int Height => Rows;
        public Size Size => new Size(Cols, Rows);
        public bool IsEmpty => Rows * Cols == 0;
        public IntPtr DataPointer { get; private set; }

        public Bitmap Bitmap => BitmapHelper.FromGray(((IPlane)this).Read(), Rows, Cols);

        /// <summary>Scales and shifts every pixel (alpha * v + beta), saturated to 0-255, into dst.</summary>
        public void ConvertTo(IOutputArray dst, DepthType rtype, double alpha = 1, double beta = 0)
        {
            // rtype is ignored, so the result stays 8-bit and saturated, unlike Emgu, where rtype
            // sets the destination depth.
            CvInvoke.cvConvertScale(this, dst, alpha, beta);
        }

        public void Save(string fileName)
        {
            using (var bitmap = Bitmap)
            {
                bitmap.Save(fileName);
            }
        }

        public Image<TColor, TDepth> ToImage<TColor, TDepth>(bool tryShareData = false) where TColor : struct, IColor where TDepth : new()
        {
            // tryShareData is ignored, and the pixels are always copied into a new image.
            var image = new Image<TColor, TDepth>(Cols, Rows);
            image.Write(((IPlane)this).Read(), Rows, Cols);
            return image;
        }

        private void Allocate(int rows, int cols)
        {
            if (DataPointer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(DataPointer);
            }

            Rows = rows;
            Cols = cols;
            DataPointer = rows * cols > 0 ? Marshal.AllocHGlobal(rows * cols) : IntPtr.Zero;
        }

        byte[] IPlane.Read()
        {
            var bytes = new byte[Rows * Cols];
            if (bytes.Length > 0)
            {
                Marshal.Copy(DataPointer, bytes, 0, bytes.Length);
            }

            return bytes;
        }

        void IPlane.Write(byte[] data, int rows, int cols)
        {
            if (rows != Rows || cols != Cols)
            {
                Allocate(rows, cols);
            }

            if (data.Length > 0)
            {
                Marshal.Copy(data, 0, DataPointer, rows * cols);
            }
        }

        public void Dispose()
        {
            Allocate(0, 0);
        }
    }

    internal static class BitmapHelper
    {
        public static byte[] ToGray(Bitmap bitmap)
        {
            var data = new byte[bitmap.Width * bitmap.Height];
            for (var y = 0; y < bitmap.Height; y++)
            {
                for (var x = 0; x < bitmap.Width; x++)
                {
                    var c = bitmap.GetPixel(x, y);
                    data[y * bitmap.Width + x] = Pixels.Saturate(0.299 * c.R + 0.587 * c.G + 0.114 * c.B);
                }
            }

            return data;
        }

        public static Bitmap FromGray(byte[] data, int rows, int cols)
        {
            var bitmap = new Bitmap(Math.Max(cols, 1), Math.Max(rows, 1), PixelFormat.Format24bppRgb);
            for (var y = 0; y < rows; y++)
            {
                for (var x = 0; x < cols; x++)
                {
                    var v = data[y * cols + x];
                    bitmap.SetPixel(x, y, Color.FromArgb(v, v, v));
                }
            }

            return bitmap;
        }
    }
}

namespace Emgu.CV.Structure
{
    public struct Gray : IColor
    {
        public Gray(double intensity)
        {
            Intensity = intensity;
        }

        public double Intensity { get; set; }
    }
}
