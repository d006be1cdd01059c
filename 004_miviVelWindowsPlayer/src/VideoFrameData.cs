/*
 * Read-only carrier of one frame's width, height and pixel bytes; the array is stored as given,
 * not copied.
 */
namespace miviVel.WindowsPlayer {
    internal class VideoFrameData {
        public VideoFrameData(int width,int height,byte[] data) {
            Width = width;
            Height = height;
            Data = data;
        }

        public int Width { get; }
        public int Height { get; }
        public byte[] Data { get; }
    }
}
