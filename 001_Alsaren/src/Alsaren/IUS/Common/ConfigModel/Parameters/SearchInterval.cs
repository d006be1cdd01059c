/*
 * Five search time spans, one day to three years, numbered 0 to 4.
 */
namespace Alsaren.IUS.Common.ConfigModel.Parameters
{
    public enum SearchInterval
    {
        OneDay = 0,
        OneWeek = 1,
        OneMonth = 2,
        OneYear = 3,
        ThreeYears = 4,
    }
}
