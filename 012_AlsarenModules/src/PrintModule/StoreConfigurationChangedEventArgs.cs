using System;

namespace Alsaren.Modules.PrintModule
{
    /// <summary>
    /// Tells which setting of a store configuration changed.
    /// </summary>
    public class StoreConfigurationChangedEventArgs : EventArgs
    {
        public StoreConfigurationChangedEventArgs(StoreConfigurationEntity changedEntity)
        {
            ChangedEntity = changedEntity;
        }

        public StoreConfigurationEntity ChangedEntity { get; private set; }
    }
}
