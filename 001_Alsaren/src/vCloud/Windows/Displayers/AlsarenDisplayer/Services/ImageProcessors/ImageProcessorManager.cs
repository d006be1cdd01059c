/*
 * Holds a fixed chain of a brightness processor followed by a contrast processor and applies it to
 * a bitmap. Process copies the image pixels into one uint per pixel, passes that array through
 * each processor in list order, and writes the result into a new WriteableBitmap. When no
 * processor reports Changed, the input image is returned as is and nothing is copied. Each
 * processor's PropertyChanged is forwarded as ProcessorPropertyChanged, with the manager as
 * sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services.ImageProcessors
{
    /// <summary>
    ///   图像处理器管理器
    /// </summary>
    class ImageProcessorManager : IImageProcessorManager
    {
        public event EventHandler ProcessorPropertyChanged;

        public ImageProcessorManager()
        {
            var brightness = new BrightnessProcessor();
            brightness.PropertyChanged += OnProcessorPropertyChanged;

            var contrast = new ContrastProcessor();
            contrast.PropertyChanged += OnProcessorPropertyChanged;

            // List order is processing order: brightness is applied before contrast, each
            // receiving the array the previous one returned.
            var processors = new List<IImageProcessor> { brightness, contrast };
            Processors = new List<IImageProcessor>(processors);
        }

        private void OnProcessorPropertyChanged(object sender, EventArgs eventArgs)
        {
            OnProcessorPropertyChanged();
        }

        public IList<IImageProcessor> Processors { get; private set; }

        public BitmapSource Process(BitmapSource image)
        {
            if (Processors.Any(x => x.Changed))
            {
                var result = new WriteableBitmap(image);
                // One uint per pixel with a stride of 4 * PixelWidth bytes, so the source is read
                // as 4 bytes per pixel.
                var imagePixels = new uint[image.PixelWidth * image.PixelHeight];
                image.CopyPixels(imagePixels, sizeof(uint) * image.PixelWidth, 0);

                foreach (var processor in Processors)
                {
                    imagePixels = processor.Process(imagePixels);
                }

                result.WritePixels(new Int32Rect(0, 0, result.PixelWidth, result.PixelHeight), imagePixels,
                    sizeof(uint) * result.PixelWidth, 0);
                return result;
            }
            return image;
        }

        /// <summary>
        /// The processors' Reset methods raise no PropertyChanged, so this raises no
        /// ProcessorPropertyChanged; NotifyChanged raises it on demand.
        /// </summary>
        public void Reset()
        {
            foreach (var processor in Processors)
            {
                processor.Reset();
            }
        }

        public void NotifyChanged()
        {
            OnProcessorPropertyChanged();
        }

        protected virtual void OnProcessorPropertyChanged()
        {
            var handler = ProcessorPropertyChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
