/*
 * Lung data format versions; CurrentVersion aliases V1, the only version defined.
 */
namespace Alsaren.DataTypes;

public static class LungDataVersions
{
    public const int V1 = 1;
    public const int CurrentVersion = V1;
}
