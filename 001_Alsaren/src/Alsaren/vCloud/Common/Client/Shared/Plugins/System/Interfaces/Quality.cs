namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces
{
    /// <summary>
    /// Written from its callers (the device check items and the test-quality converters): the result
    /// of one check, Unknown until it has run.
    /// </summary>
    public enum Quality
    {
        Unknown,
        Perfect,
        Bad,
        ReadyToTest,
        TestingPass,
        TestingFail
    }
}
