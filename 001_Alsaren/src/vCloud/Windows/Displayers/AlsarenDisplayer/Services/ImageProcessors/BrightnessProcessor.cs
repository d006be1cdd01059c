/*
 * Brightens or darkens a buffer of packed 32-bit pixels by adding one signed offset to the three
 * low bytes of each pixel. The Brightness setter stores any int and raises BrightnessChanged and
 * then PropertyChanged only when the value differs. The offset is clamped to [-255, 255] only
 * inside Process. Changed reports whether a non-zero offset is set, and Reset returns it to zero.
 */
using System;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services.ImageProcessors
{
    /// <summary>
    ///   亮度处理器
    /// </summary>
    class BrightnessProcessor : IImageProcessor
    {
        /// <summary>
        /// Raised with a null sender, unlike PropertyChanged, which passes this instance.
        /// </summary>
        public event EventHandler BrightnessChanged;
        public event EventHandler PropertyChanged;

        private int _brightness;
        /// <summary>
        /// 亮度 = [ -255, 255 ] + 0为未处理
        /// </summary>
        public int Brightness
        {
            get { return _brightness; }
            set
            {
                if (_brightness != value)
                {
                    _brightness = value;
                    OnBrightnessChanged();
                    OnPropertyChanged();
                }
            }
        }

        public bool Changed
        {
            get { return _brightness != default(int); }
        }

        /// <summary>
        /// Rewrites the given array in place and returns that same array; an offset of zero returns
        /// it untouched.
        /// </summary>
        public uint[] Process(uint[] pixelDatas)
        {
            if (Brightness == 0) return pixelDatas;
            var b = Brightness;
            if (b < -255) b = -255; if (b > 255) b = 255;
            for (int i = 0; i < pixelDatas.Length; i++)
            {
                // The first three bytes from GetBytes all get the same offset and are each clamped
                // to 0..255, so their order does not change the result; the fourth byte is written
                // back unchanged. Example: offset 50 on a byte of 230 gives 280, clamped to 255.
                var pixel = BitConverter.GetBytes(pixelDatas[i]);
                int red = pixel[0];
                int green = pixel[1];
                int blue = pixel[2];

                red += b;
                green += b;
                blue += b;

                if (red < 0) red = 0; if (red > 255) red = 255;
                if (green < 0) green = 0; if (green > 255) green = 255;
                if (blue < 0) blue = 0; if (blue > 255) blue = 255;
                pixel[0] = (byte)red;
                pixel[1] = (byte)green;
                pixel[2] = (byte)blue;
                pixelDatas[i] = BitConverter.ToUInt32(pixel, 0);
            }
            return pixelDatas;
        }

        /// <summary>
        /// Raises only BrightnessChanged, not PropertyChanged, so PropertyChanged listeners are not
        /// told of a reset.
        /// </summary>
        public void Reset()
        {
            if (_brightness != default(int))
            {
                _brightness = default(int);
                OnBrightnessChanged();
            }
        }

        private void OnBrightnessChanged()
        {
            var handler = BrightnessChanged;
            if (handler != null) handler(null, EventArgs.Empty);
        }

        protected void OnPropertyChanged()
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
