using Alsaren.vCloud.Common.Vid2;

namespace Alsaren.vCloud.Common.Client.Helpers
{
    /// <summary>
    /// Plays an exam's .vid file (AlsarenImageData) at its probe's frame rate.
    /// </summary>
    public class VidVideoPlayer : FrameVideoPlayer
    {
        private readonly AlsarenImageData _imageData;

        public VidVideoPlayer(string path)
        {
            _imageData = new AlsarenImageData(path);
        }

        public override int ImageCount => _imageData.ImageCount;

        protected override double FrameRate => _imageData.Probe?.FrameRate ?? 0;

        protected override byte[] ReadImage(int index)
        {
            return _imageData.GetImage(index).ImageData;
        }

        public override void Dispose()
        {
            _imageData.Dispose();
            base.Dispose();
        }
    }
}
