namespace Alsaren.Services.SystemServices.Licensing
{
    public enum MarketingEnum:byte
    {
        /// <summary>
        /// default International:3
        /// </summary>
        China = 0X0,

        /// <summary>
        /// International
        /// </summary>
        Oversea = 0x1,

        /// <summary>
        /// Poc
        /// </summary>
        POC=0x2,

        /// <summary>
        /// The enum is byte-backed; MSK takes 3, the highest value defined.
        /// </summary>
        MSK=0x3,
    }
}
