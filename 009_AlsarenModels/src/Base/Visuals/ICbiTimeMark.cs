/*
 * Time mark with two times and a horizontal sync flag, which SetPosition takes as its argument.
 */
namespace Alsaren.Models.Base.Visuals
{
    public interface ICbiTimeMark
    {
        double Time { get; }
        double Time2 { get; }
        bool IsCbiHorizontalSync { get; }

        void SetPosition(bool isCbiHorizontalSync);
    }
}
