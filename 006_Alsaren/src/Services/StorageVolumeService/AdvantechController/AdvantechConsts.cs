namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
    /// <summary>
    /// Backlight ids on the board: the main monitor is VGA backlight 1; the touch monitor's
    /// backlight is driven through the system fan PWM (see AdvantechBoardManager).
    /// </summary>
    public static class AdvantechConsts
    {
        public const uint ByIdTypeMainMoniotr = SusiEcVga.EapiIdBacklight1;
        public const uint ByIdTypeTouch = 1;
    }
}
