/*
 * Applies the contrast, brightness and sharpness settings to carotid images and reports the
 * results through ImageParameterChanged. A change to any of the three parameters, or a display
 * mode change from the measure image manager, leads into one handler. In Measure mode that handler
 * adjusts the current measure bitmap at once on the calling thread. In other modes it queues a
 * background job that rewrites the surface textures and clip images into temporary folders. When
 * every parameter is standard, the original folders are reported instead.
 */
using System;
using System.Drawing;
using System.IO;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using vCloud.Windows.Utilities;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess;
namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    class CarotidModelAdjustManager : ClientManager, ICarotidModelAdjustManager
    {
        public ImageParameterWrapper ParameterWrapper { get; }

        private readonly IMeasureImageManager _measureImageManager;
        private readonly IParse3DModelManager _parse3DModelManager;
        private readonly ImageProcessQueue _processQueue;
        /// <summary>
        /// Holds the mode last reported by DisplayModeChanged; until the first report it is the
        /// enum's default value.
        /// </summary>
        private DisplayMode _displayMode;

        public event EventHandler<Carotid3DImagesArgBase> ImageParameterChanged;

        public CarotidModelAdjustManager()
        {
            // Capacity 6: once more than six jobs are waiting, the waiting ones are dropped before
            // the next is added.
            _processQueue = new ImageProcessQueue(6);

            _parse3DModelManager = AppManager.Instance.GetManager<IParse3DModelManager>();
            _measureImageManager = AppManager.Instance.GetManager<IMeasureImageManager>();
            _measureImageManager.DisplayModeChanged += OnDisplayModeChanged;

            var brightnessParameter = new BrightnessParameter();
            var contrastParameter = new ContrastParameter();
            var sharpnessParameter = new SharpnessParameter();
            ParameterWrapper = new ImageParameterWrapper(contrastParameter, brightnessParameter, sharpnessParameter);

            brightnessParameter.ValueChanged += OnParameterValueChanged;
            contrastParameter.ValueChanged += OnParameterValueChanged;
            sharpnessParameter.ValueChanged += OnParameterValueChanged;

            if (!Directory.Exists(CarotidConstant.WebTempTextureFolder))
                Directory.CreateDirectory(CarotidConstant.WebTempTextureFolder);

            if (!Directory.Exists(CarotidConstant.TempClipImgFolder))
                Directory.CreateDirectory(CarotidConstant.TempClipImgFolder);
        }

        protected override void OnDisposeManagedResource()
        {
            // Detaches from the same events subscribed in the constructor, so the parameters and
            // the measure manager stop calling back into a disposed instance.
            _measureImageManager.DisplayModeChanged -= OnDisplayModeChanged;
            ParameterWrapper.Brightness.ValueChanged -= OnParameterValueChanged;
            ParameterWrapper.Contrast.ValueChanged -= OnParameterValueChanged;
            ParameterWrapper.Sharpness.ValueChanged -= OnParameterValueChanged;
            base.OnDisposeManagedResource();
        }

        public void AdjustClipImage(string imagePath)
        {
            var imageName = Path.GetFileName(imagePath);
            // The adjusted copy keeps the source file name inside the temporary clip folder; a
            // null path gives a null name and throws.
            var tempClipImagePath = Path.Combine(CarotidConstant.TempClipImgFolder, imageName ?? throw new InvalidOperationException());
           
            MutexFileOperationTool.Instance.MutexExec(tempClipImagePath,()=>  SaveAdjustedImg(imagePath, tempClipImagePath));
        }

        public string GetSurfaceFolder()
        {
            // Example: with every parameter standard, this returns the original texture folder and
            // writes nothing; any non-standard value regenerates the temporary copies first.
            var returnFolder = ParameterWrapper.IsAnyValueNotStandard
                ? CarotidConstant.WebTempTextureFolder
                : CarotidConstant.WebTextureFolder;

            if (ParameterWrapper.IsAnyValueNotStandard)
                AdjustSurfaceImages();

            return returnFolder;
        }

        private void AdjustSurfaceImages()
        {
            // Surface textures are expected as 1.jpg through N.jpg, where N is the surface file's
            // ImageCount.
            for (var i = 1; i <= _parse3DModelManager.SurfaceFile.ImageCount; i++)
            {
                SaveAdjustedImg(Path.Combine(CarotidConstant.WebTextureFolder, $"{i}.jpg"), Path.Combine(CarotidConstant.WebTempTextureFolder, $"{i}.jpg"));
            }
        }

        /// <summary>
        /// Runs as a queued background job: the surface folder is refreshed first, then each file
        /// in the clip folder is adjusted, and only then is the event raised, so listeners get
        /// folders that are already written.
        /// </summary>
        private void AdjustFree3DImages()
        {
            var surfaceFolder = GetSurfaceFolder();
            if (ParameterWrapper.IsAnyValueNotStandard && Directory.Exists(CarotidConstant.ClipImgFolder))
            {
                var clipFolder = new DirectoryInfo(CarotidConstant.ClipImgFolder);
                foreach (var file in clipFolder.GetFiles())
                {
                    AdjustClipImage(file.FullName);
                }
            }

            var meshImagePath = ParameterWrapper.IsAnyValueNotStandard
                ? CarotidConstant.TempClipImgFolder
                : CarotidConstant.ClipImgFolder;
            ImageParameterChanged?.Invoke(this, new Carotid3DWebImagesArg(surfaceFolder, meshImagePath));
        }

        private void OnDisplayModeChanged(object sender, DisplayModeArgs e)
        {
            _displayMode = e.DisplayMode;
            // Reuses the parameter handler so that switching mode reapplies the current settings
            // to the images of the new mode.
            OnParameterValueChanged(this, EventArgs.Empty);
        }

        private void OnParameterValueChanged(object sender, EventArgs e)
        {
            if (_parse3DModelManager.SurfaceFile == null)
            {
                return;
            }

            if (_displayMode.Equals(DisplayMode.Measure))
            {
                AdjustCurrentMeasureBitmap();
                return;
            }

            // Other modes go through the queue, so frequent parameter changes do not block the
            // caller.
            _processQueue.Add(AdjustFree3DImages);
        }

        private void AdjustCurrentMeasureBitmap()
        {
            if (_measureImageManager.CurrentMeasureBitmap != null)
            {
                // The measure bitmap is converted to single-channel 8-bit gray first, matching the
                // grayscale reads used for files.
                using (var originImg = new Image<Gray, byte>(_measureImageManager.CurrentMeasureBitmap))
                {
                    ImageParameterChanged?.Invoke(this, new Carotid3DMeasureImagesArg(AdjustImg(originImg.Mat)));
                }
            }
        }

        private void SaveAdjustedImg(string srcImageFilePath, string dstImageFilePath)
        {
            // Errors are logged and swallowed, so a failed read or write leaves the destination
            // missing or holding its previous contents.
            try
            {
                using (var imgMat = CvInvoke.Imread(srcImageFilePath, ImreadModes.Grayscale))
                {
                    Adjust(imgMat);
                    imgMat.Save(dstImageFilePath);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("SaveAdjustedImg error." + e.Message + "," + e.StackTrace);
            }
        }

        private void Adjust(Mat imageMat)
        {
            // Contrast and sharpness are percentages scaled by 0.01, and brightness is an additive
            // offset; ConvertTo computes pixel*contrast+brightness and saturates to 0..255.
            // Example: contrast 120 and brightness 10 turn pixel 100 into 130, and pixel 220 into
            // 274, which is clipped to 255.
            var contrast = 0.01f * ParameterWrapper.Contrast.Value;
            var brightness = ParameterWrapper.Brightness.Value;
            var sharpness = 0.01f * ParameterWrapper.Sharpness.Value;

            // Contrast && Brightness
            imageMat.ConvertTo(imageMat, DepthType.Cv8U, contrast, brightness);

            // Sharpness
            var kernel = new ConvolutionKernelF(
                new float[,] {
                    { 0,       -sharpness,       0      },
                    { -sharpness,  1 + 4 * sharpness, -sharpness },
                    { 0,       -sharpness,       0      } });
            // The kernel weights sum to 1, so flat areas keep their level while edges are boosted
            // by the sharpness factor; a factor of 0 leaves the image unchanged.
            CvInvoke.Filter2D(imageMat, imageMat, kernel, new System.Drawing.Point(-1, -1), 0, BorderType.Default);
        }

        private Bitmap AdjustImg(Mat imageMat)
        {
            try
            {
                Adjust(imageMat);
                // A clone is returned so the result is a Bitmap separate from the Mat the caller
                // disposes; on failure null is returned and the event then carries a null bitmap.
                return imageMat.Bitmap.Clone() as System.Drawing.Bitmap;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("AdjustImg error." + e.Message + "," + e.StackTrace);
                return null;
            }
        }
    }
}
