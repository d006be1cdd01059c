/*
 * Builder that rebuilds a StoreAction from its saved string by default construction followed by
 * FromString.
 */
using Alsaren.Infrastructure;
using Alsaren.Models.IO;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.PrintModule.KeyAction
{
    class StoreActionBuilder : PressedKeyActionBuilder
    {
        public StoreActionBuilder()
        {
            // The key is the class name, "StoreAction".
            Key = typeof(StoreAction).Name;
        }

        public override PressKeyAction Create(string value)
        {
            var action = new StoreAction();
            action.FromString(value);
            return action;
        }
    }
}
