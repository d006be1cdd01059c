using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services.ImageProcessors
{
    /// <summary>
    /// Each uint holds one pixel. Callers use the returned array rather than assuming the input was
    /// changed in place.
    /// </summary>
    public interface IImageProcessor
    {
        /// <summary>
        /// property changed event
        /// </summary>
        event EventHandler PropertyChanged;

        /// <summary>
        /// is changed or not
        /// </summary>
        bool Changed { get; }

        /// <summary>
        /// Process image pixel datas
        /// </summary>
        /// <param name="pixelDatas"></param>
        uint[] Process(uint[] pixelDatas);

        /// <summary>
        /// Restore image pixel datas
        /// </summary>
        void Reset();
    }

    /// <summary>
    /// Processors is a mutable list, so adding or removing entries changes what Process applies.
    /// NotifyChanged forces a redraw when no ProcessorPropertyChanged is raised.
    /// </summary>
    internal interface IImageProcessorManager
    {
        /// <summary>
        /// any property changed event
        /// </summary>
        event EventHandler ProcessorPropertyChanged;

        /// <summary>
        /// image processors
        /// </summary>
        IList<IImageProcessor> Processors { get; }

        /// <summary>
        /// Process image pixel datas
        /// </summary>
        /// <param name="image"></param>
        BitmapSource Process(BitmapSource image);

        /// <summary>
        /// Reset processors by deleting the processed images' source
        /// </summary>
        void Reset();

        /// <summary>
        /// Notifying changed for redrawing
        /// </summary>
        void NotifyChanged();
    }
}
