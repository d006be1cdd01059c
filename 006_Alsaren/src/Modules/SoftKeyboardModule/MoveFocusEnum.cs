/*
 * Three focus-movement choices: none (0), reset to default (1) or move to the next element (2).
 */
namespace Alsaren.Modules.SoftKeyboardModule
{
    public enum MoveFocusEnum
    {
        None = 0,
        ResetToDefault = 1,
        Next = 2
    }
}
