/*
 * Base view model that carries a canvas size, and the size of the image shown in it, as
 * change-notifying properties. The canvas size is copied once from the carotid measure manager at
 * construction; the image size starts at 0 by 0 until a derived class sets it. All four setters
 * are protected, so only derived classes change the values, and each raises PropertyChanged only
 * when the new value differs.
 */
using System.Linq.Expressions;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels
{
    /// <summary>
    /// Base class for 2D canvas view models.
    /// </summary>
    public class CanvasBaseViewModel : ViewModel
    {
        /// <summary>
        /// Resolved from AppManager in the constructor and shared with derived classes; being
        /// readonly, it is never reassigned after construction.
        /// </summary>
        protected readonly ICarotidMeasureManager CarotidMeasureManager;

        /// <summary>
        /// Container width.
        /// </summary>
        private int _width;

        /// <summary>
        /// Container height.
        /// </summary>
        private int _height;

        /// <summary>
        /// Contained image width.
        /// </summary>
        private int _imageWidth;

        /// <summary>
        /// Contained image height.
        /// </summary>
        private int _imageHeight;

        /// <summary>
        /// Container width.
        /// </summary>
        public int Width
        {
            get
            {
                return _width;
            }
            protected set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged(() => Width);
                }
            }
        }

        /// <summary>
        /// Container height.
        /// </summary>
        public int Height
        {
            get
            {
                return _height;
            }
            protected set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged(() => Height);
                }
            }
        }

        /// <summary>
        /// Contained image width.
        /// </summary>
        public int DisplayImageWidth
        {
            get
            {
                return _imageWidth;
            }
            protected set
            {
                if (_imageWidth != value)
                {
                    _imageWidth = value;
                    OnPropertyChanged(() => DisplayImageWidth);
                }
            }
        }

        /// <summary>
        /// Contained image height.
        /// </summary>
        public int DisplayImageHeight
        {
            get
            {
                return _imageHeight;
            }
            protected set
            {
                if (_imageHeight != value)
                {
                    _imageHeight = value;
                    OnPropertyChanged(() => DisplayImageHeight);
                }
            }
        }

        /// <summary>
        /// The measure manager must already be registered with AppManager when a derived view model
        /// is built. Width and Height are read once from CanvasSize, so a later change to
        /// CanvasSize is not reflected unless a derived class sets them again.
        /// </summary>
        protected CanvasBaseViewModel()
        {
            CarotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
            Width = CarotidMeasureManager.CanvasSize.Width;
            Height = CarotidMeasureManager.CanvasSize.Height;
        }
    }
}
