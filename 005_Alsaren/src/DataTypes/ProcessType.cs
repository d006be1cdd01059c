namespace Alsaren.DataTypes;

/// <summary>
/// Types of image processing.
/// </summary>
public enum ProcessType
{
    /// <summary>
    /// Manual is 0 and is the default.
    /// </summary>
    Manual,
    Auto,
}
