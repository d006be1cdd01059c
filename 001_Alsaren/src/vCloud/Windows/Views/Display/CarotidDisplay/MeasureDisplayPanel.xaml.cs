/*
 * Positions the MeasureImage element on its canvas whenever the carotid measure manager reports an
 * image size change. The manager is fetched once from AppManager and subscribed in the
 * constructor. Each notification resets the image to the canvas origin, then moves it to the
 * region rectangle's top-left corner only when the image is smaller than the canvas in both width
 * and height.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views.Display.CarotidDisplay
{
    /// <summary>
    /// MeasureDisplayPanel.xaml 的交互逻辑
    /// </summary>
    public partial class MeasureDisplayPanel : UserControl
    {
        private readonly ICarotidMeasureManager _carotidMeasureManager;

        public MeasureDisplayPanel()
        {
            InitializeComponent();
            _carotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
            _carotidMeasureManager.ImageSizeChanged += OnImageSizeChanged;
        }

        private void OnImageSizeChanged(object sender, System.EventArgs e)
        {
            // 设置位置
            Canvas.SetLeft(MeasureImage, 0);
            Canvas.SetTop(MeasureImage, 0);
            var regionRect = _carotidMeasureManager.RegionRect;
            if (regionRect != null)
            {
                // Example: a 400×300 image on an 800×600 canvas with its region at (200,150) is
                // placed at (200,150). If either dimension is not smaller, or there is no region,
                // the image stays at (0,0).
                if (_carotidMeasureManager.ImageSize.Width < _carotidMeasureManager.CanvasSize.Width)
                {
                    if (_carotidMeasureManager.ImageSize.Height < _carotidMeasureManager.CanvasSize.Height)
                    {
                        Canvas.SetLeft(MeasureImage, regionRect.Value.Left);
                        Canvas.SetTop(MeasureImage, regionRect.Value.Top);
                    }
                }
            }
        }
    }
}
