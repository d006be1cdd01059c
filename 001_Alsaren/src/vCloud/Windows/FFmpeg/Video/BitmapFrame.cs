/*
 * Carries one raw frame; Data is kept as given, with no check that its length fits Width and
 * Height.
 */
namespace vCloud.Windows.FFmpeg.Video
{
    public class BitmapFrame
    {
        public int Width { get; }

        public int Height { get; }

        public byte[] Data { get; }

        public BitmapFrame(int width, int height, byte[] data)
        {
            Data = data;
            Width = width;
            Height = height;
        }
    }
}
