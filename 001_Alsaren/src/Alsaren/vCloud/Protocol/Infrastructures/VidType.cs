namespace Alsaren.vCloud.Protocol.Infrastructures
{
    /// <summary>
    /// The implicit values run 0 to 4 with Image last, and the default is AlsarenVidSingle.
    /// </summary>
    public enum VidType
    {
        AlsarenVidSingle,
        ThirdVidSingle,
        AlsarenVidMovie,
        ThirdVidMovie,
        Image,
    }
}
