namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// The picture of a terminal with a camera, split into the terminal's and the camera's part,
    /// with the bitmap reused for each frame.
    /// </summary>
    public class LiveDataBytes
    {
        public byte[] TerminalData { get; set; }

        public byte[] CameraData { get; set; }

        public object TempBitmap { get; set; }
    }
}
