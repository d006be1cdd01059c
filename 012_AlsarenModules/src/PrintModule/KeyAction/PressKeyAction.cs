/*
 * Base type for key actions: a KeyFuntionType, an execute method, payload parsing and cloning.
 */
namespace Alsaren.Modules.PrintModule.KeyAction
{
    public abstract class PressKeyAction
    {
        public KeyFuntionType Type { get; protected set; }

        public abstract void Action(object obj);

        public abstract void FromString(string value);

        public abstract PressKeyAction Clone();
    }
}
