namespace Alsaren.DataManager.Render;

/// <summary>
/// Collection of different interpolation methods.
/// </summary>
public enum InterpolationEnum
{
    /// <summary>
    /// This is the only value, so Resize always uses nearest neighbour.
    /// </summary>
    NearestNeighbor = 0,
}
