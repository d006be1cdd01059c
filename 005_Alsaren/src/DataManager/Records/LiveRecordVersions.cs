/*
 * Record format versions as int constants in ascending order; RecordDataVersion aliases the
 * highest one listed.
 */
namespace Alsaren.DataManager.Records;

public static class LiveRecordVersions
{
    public const int V4000 = 4000;
    public const int V5000 = 5000;
    public const int V6000 = V5000 + 1000;
    public const int V6144 = V5000 + 1144;
    public const int V14163 = 14163;
    public const int V16001 = 16001;
    public const int V16002 = 16002;
    public const int V17000 = 17000;
    public const int V19000 = 19000;
    public const int V19010 = 19010;
    public const int V20000 = 20000;
    public const int V20010 = 20010;
    public const int V20020 = 20020;
    public const int V20030 = 20030;
    /// <summary>
    /// Points at V20030; a newer version needs its own constant and this alias moved to it.
    /// </summary>
    public const int RecordDataVersion = V20030;
}
