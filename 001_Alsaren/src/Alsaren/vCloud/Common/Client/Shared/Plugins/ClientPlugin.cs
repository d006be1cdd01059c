/*
 * Base class for client plugins. It holds a fixed plugin type, a Reserved flag and a ViewModel
 * that subclasses set, and an Active flag whose real changes call the OnActiveChanged hook.
 * Disposing the plugin disposes its view model.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins
{
    public abstract class ClientPlugin : IClientPlugin
    {
        private bool _active;

        protected ClientPlugin(PluginType type)
        {
            Type = type;
        }

        public bool Reserved { get; protected set; }

        public bool Active
        {
            get => _active;
            set
            {
                // Assigning the current value again does not call the hook.
                if (_active != value)
                {

                    _active = value;
                    OnActiveChanged();
                }
            }
        }

        public PluginType Type { get; }

        public ViewModel ViewModel { get; protected set; }

        public virtual void Dispose()
        {
            ViewModel?.Dispose();
        }

        protected virtual void OnActiveChanged()
        {
        }
    }
}
