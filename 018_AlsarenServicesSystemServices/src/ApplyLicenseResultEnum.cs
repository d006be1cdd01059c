namespace Alsaren.Services.SystemServices
{
    public enum ApplyLicenseResultEnum
    {
        Ok = 0,
        Cancel = 1,
        Failed = 2,
        OkWithoutRestartNeeded = 3,
        NeedRestartLater = 4,
    }
}
