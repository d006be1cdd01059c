namespace Alsaren.DataManager.FileIO
{
    /// <summary>
    /// Summary description for VrdVersions.
    /// </summary>
    public class VrdVersions
    {
        /// <summary>
        /// The Version 1.1
        /// </summary>
        public const int  V11 = 11;
        /// <summary>
        /// The Version 1.6
        /// </summary>
        public const int V16 = 16;
        /// <summary>
        /// The Version 1.7
        /// </summary>
        public const int V17 = 17;

        /// <summary>
        /// The latest data version
        /// </summary>
        public const int LatestDataVersion = V17;

    }
};
