/*
 * Names the three kinds of change to a value: added, removed and replaced.
 */
namespace Alsaren.Infrastructure.Collections
{
    public enum ValueChangedAction
    {
        Added,
        Removed,
        Replaced,
    }
}
