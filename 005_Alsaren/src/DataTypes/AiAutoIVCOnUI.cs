/*
 * View-side copy of one IVC result: times as doubles, two images, and the distances and CI/DI
 * already turned into strings, so any number formatting must happen before these are set.
 */
namespace Alsaren.DataTypes
{
    public class AiAutoIVCOnUI
    {
        public double ExpiratoryTime { get; set; }
        public double InspiratoryTime { get; set; }
        public DataManager.Data.TimeStamp FrameTime { get; set; }
        public double FrameTimeValue { get; set; }
        public Alsaren.Models.Base.IImageSource ExpiratoryBitmap { get; set; }
        public Alsaren.Models.Base.IImageSource InspiratoryBitmap { get; set; }
        public string ExpiratoryDistance { get; set; }
        public string InspiratoryDistance { get; set; }
        public string CI { get; set; }
        public string DI { get; set; }
    }
}
