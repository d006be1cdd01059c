/*
 * Stretches or compresses the first three bytes of each packed 32-bit pixel around the mid level
 * 127.5, by a factor derived from the Contrast value, working on the buffer in place. The Contrast
 * setter raises ContrastChanged and then PropertyChanged only on a real change. The value is
 * clamped to [-100, 100] only inside Process. Changed is true for any non-zero value, and Reset
 * sets it back to zero.
 */
using System;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services.ImageProcessors
{
    /// <summary>
    ///   对比度处理器
    /// </summary>
    class ContrastProcessor : IImageProcessor
    {
        public event EventHandler ContrastChanged;
        public event EventHandler PropertyChanged;

        private int _contrast;

        /// <summary>
        /// 对比度 = [ -100, 100 ] + 0为未处理
        /// </summary>
        public int Contrast
        {
            get { return _contrast; }
            set
            {
                if (_contrast != value)
                {
                    _contrast = value;
                    OnContrastChanged();
                    OnPropertyChanged();
                }
            }
        }

        public bool Changed
        {
            get { return _contrast != default(int); }
        }

        public uint[] Process(uint[] pixelDatas)
        {
            if (Contrast == 0) return pixelDatas;
            var c = (double)Contrast;
            if (c < -100) c = -100; if (c > 100) c = 100;
            // The factor is ((100 + c) / 100) squared: c = 50 gives 2.25, c = -50 gives 0.25, and
            // c = -100 gives 0, which maps every byte to 127.5 and so to 127.
            c = (100 + c) / 100.0;
            c *= c;
            for (int i = 0; i < pixelDatas.Length; i++)
            {
                var pixels = BitConverter.GetBytes(pixelDatas[i]);
                var red = pixels[0];
                var green = pixels[1];
                var blue = pixels[2];

                // Each byte v becomes ((v / 255 - 0.5) * factor + 0.5) * 255, clamped to 0..255
                // and truncated by the byte cast. With factor 2.25, v = 100 gives about 65.6,
                // stored as 65, and v = 200 gives about 290.6, clamped to 255.
                var dRed = red / 255.0;
                dRed -= 0.5;
                dRed *= c;
                dRed += 0.5;
                dRed *= 255;
                if (dRed < 0) dRed = 0;
                if (dRed > 255) dRed = 255;

                var dGreen = green / 255.0;
                dGreen -= 0.5;
                dGreen *= c;
                dGreen += 0.5;
                dGreen *= 255;
                if (dGreen < 0) dGreen = 0;
                if (dGreen > 255) dGreen = 255;

                var dBlue = blue / 255.0;
                dBlue -= 0.5;
                dBlue *= c;
                dBlue += 0.5;
                dBlue *= 255;
                if (dBlue < 0) dBlue = 0;
                if (dBlue > 255) dBlue = 255;

                pixels[0] = (byte)dRed;
                pixels[1] = (byte)dGreen;
                pixels[2] = (byte)dBlue;
                pixelDatas[i] = BitConverter.ToUInt32(pixels, 0);
            }
            return pixelDatas;
        }

        /// <summary>
        /// Raises only ContrastChanged; PropertyChanged is not raised here.
        /// </summary>
        public void Reset()
        {
            if (_contrast != default(int))
            {
                _contrast = default(int);
                OnContrastChanged();
            }
        }

        protected virtual void OnPropertyChanged()
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void OnContrastChanged()
        {
            var handler = ContrastChanged;
            if (handler != null) handler(null, EventArgs.Empty);
        }
    }
}
