/*
 * One-method contract that reports whether this widget matches another; IVisualLayoutSchema
 * extends it.
 */
namespace Alsaren.Models.Base.Utilities
{
    public interface IWidget
    {
        bool Match(IWidget widget);
    }
}
