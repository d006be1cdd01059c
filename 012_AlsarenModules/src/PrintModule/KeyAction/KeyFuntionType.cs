/*
 * Actions a configurable key can trigger, including doing nothing.
 */
namespace Alsaren.Modules.PrintModule.KeyAction
{
    public enum KeyFuntionType
    {
        Print,
        Store,
        Freeze,
        DoNothing,
        ScreenShot,
    }
}
