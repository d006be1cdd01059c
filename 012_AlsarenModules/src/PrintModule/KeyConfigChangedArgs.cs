/*
 * Event data carrying one key name, supplied at construction and read-only to other classes
 * afterwards.
 */
using System;

namespace Alsaren.Modules.PrintModule
{
    public class KeyConfigChangedArgs : EventArgs
    {
        public string KeyName { get; private set; }
        public KeyConfigChangedArgs(String key)
        {
            KeyName = key;
        }
    }
}
