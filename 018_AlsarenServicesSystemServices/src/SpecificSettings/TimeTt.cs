namespace Alsaren.Services.SystemServices.SpecificSettings
{
    /// <summary>
    /// Before or after noon, for times in the 12-hour format.
    /// </summary>
    public enum TimeTt
    {
        Am = 0,
        Pm = 1,
    }
}
