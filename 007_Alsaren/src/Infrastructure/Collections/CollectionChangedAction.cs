/*
 * Names four kinds of collection change: add, remove, replace and reset.
 */
namespace Alsaren.Infrastructure.Collections
{
    public enum CollectionChangedAction
    {
        Add,
        Remove,
        Replace,
        Reset
    }
}
