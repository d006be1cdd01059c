namespace Alsaren.vCloud.Common.Vid2
{
    /// <summary>
    /// Explicit values pin each format to its number, so members can be reordered without changing
    /// stored values.
    /// </summary>
    public enum VidImageFormat
    {
        /// <summary>
        /// 默认码流格式，压缩比100，可供CEUS使用.
        /// </summary>
        Jpeg = 0,

        Png = 1,

        H264 = 2,

        /// <summary>
        /// 无损压缩格式.
        /// </summary>
        Zip = 3,

        Diff = 4
    }
}
