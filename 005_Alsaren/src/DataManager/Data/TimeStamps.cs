namespace Alsaren.DataManager.Data;

/// <summary>
/// Collects the time stamps that are defined to have special meanings.
/// </summary>
public static class TimeStamps
{
    /// <summary>
    /// A time that is smaller than the start time of the recording.
    /// </summary>
    public const double FirstTime = -1e21; // IEEE64f_: from -1.79769313486231E308 to -4.94065645841247E-324 for negative values.

    /// <summary>
    /// A time that is larger than the end time of the recording.
    /// </summary>
    public const double LastTime = 1e21;

    /// <summary>
    /// A time that is smaller than the start time of the recording.
    /// </summary>
    public const double ErrorTime = Error; // IEEE64f_: from -1.79769313486231E308 to -4.94065645841247E-324 for negative values.

    /// <summary>
    /// A time that is smaller than the start time of the recording.
    /// </summary>
    public const double StaticTime = Error; // IEEE64f_: from -1.79769313486231E308 to -4.94065645841247E-324 for negative values.

    /// <summary>
    /// Internal constant for where we store all relevant constants.
    /// </summary>
    private const double Error = -1e22; // IEEE64f_: from -1.79769313486231E308 to -4.94065645841247E-324 for negative values.
}
