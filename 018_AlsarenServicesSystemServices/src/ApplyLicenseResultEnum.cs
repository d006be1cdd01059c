namespace Alsaren.Services.SystemServices
{
    public enum ApplyLicenseResultEnum
    {
        Ok = 0,
        Cancel = 1,
        Failed = 2,
        OkWithoutRestartNeeded = 3,
        NeedRestartLater = 4,
        // the settings page names Ok Success; the licence carried only features already held (not returned by ProductManagerImpl)
        Success = Ok,
        DuplicateFeature = 5,
    }
}
