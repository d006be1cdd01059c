/*
 * Lets a widget be compared with another widget through Match, which returns a bool.
 */
namespace Alsaren.Models.Base.Utilities
{
    public interface IWidget
    {
        bool Match(IWidget widget);
    }
}
