/*
 * Carries the two ROI images from preprocessing together with a success flag. The flag-only
 * constructor leaves both images null, so check IsSuccess before using them.
 */
using Emgu.CV;
using Emgu.CV.Structure;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    public class ImagePreprocessingResult
    {
        public Image<Gray, byte> ImageRoiBinary;
        public Image<Gray, byte> ImageRoiCanny;
        //图像预处理成功失败标记
        public bool IsSuccess;

        public ImagePreprocessingResult(Image<Gray, byte> imageRoiBinary, Image<Gray, byte> imageRoiCanny, bool isSuccess):this(isSuccess)
        {
            ImageRoiBinary = imageRoiBinary;
            ImageRoiCanny = imageRoiCanny;
        }

        public ImagePreprocessingResult(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }
    }
}
