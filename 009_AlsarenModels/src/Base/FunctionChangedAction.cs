/*
 * Names the kind of change made to a set of functions: added, removed or replaced.
 */
namespace Alsaren.Models.Base
{
    /// <summary>
    /// 功能改变的类型
    /// </summary>
    public enum FunctionChangedAction
    {
        Add,
        Remove,
        Replace
    }
}
