namespace Alsaren.Models.Adorners.Rois
{
    /// <summary>
    /// What a region of interest frames: a Waveform ROI is drawn closed, any other as its top and bottom edges.
    /// </summary>
    public enum RoiType
    {
        Default,
        Waveform
    }
}
