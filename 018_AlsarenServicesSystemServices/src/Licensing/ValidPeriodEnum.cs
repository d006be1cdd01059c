namespace Alsaren.Services.SystemServices.Licensing
{
    /// <summary>
    /// 4.3: Unlimited type expand to lesser range for accelerating computing valid time.
    /// In this way, we discard original EvaluationDays type.
    /// Before this type, we add 90-day EvaluationDays type that means temporary use vSonic.
    /// 5.x: Include temporary trial mode.
    /// </summary>
    public enum ValidPeriodEnum
    {
        Unlimited = 0x0,
        Forever = Unlimited,
        OneMonth = 0x1,
        TwoMonth = 0x2,
        ThreeMonth = 0x3,
        FourMonth = 0x4,
        FiveMonth = 0x5,
        SixMonth = 0x6,
        /// <summary>
        /// Values 7–11 are unassigned, and 17 stays within the 5-bit encoded field. A period field
        /// of 0 means Unlimited, and Forever is the same value.
        /// </summary>
        OneYear = 12,
        ThreeDays = 13,
        SevenDays = 14,
        TenDays = 15,
        FifteenDays = 16,
        TwentyDays = 17
    }
}
