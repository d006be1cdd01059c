// Stand-in for the DisplayPlugin assembly's plugin manager: keeps the registered display plugins
// by name and which of them is the current one.
using System.Collections.Generic;

namespace DisplayPlugin.Managers.DisplayPlugin
{
    public class DisplayPluginManager
    {
        private readonly Dictionary<string, IDisplayPlugin> _displayPlugins = new Dictionary<string, IDisplayPlugin>();

        public static DisplayPluginManager Instance { get; } = new DisplayPluginManager();

        public IEnumerable<IDisplayPlugin> DisplayPlugins => _displayPlugins.Values;

        public IDisplayPlugin CurrentDisplayPlugin { get; private set; }

        public void RegisterDisplayPlugin(string name, IDisplayPlugin displayPlugin)
        {
            _displayPlugins[name] = displayPlugin;
        }

        public void SetCurrentDisplayPlugin(string name)
        {
            CurrentDisplayPlugin = _displayPlugins.TryGetValue(name, out var displayPlugin) ? displayPlugin : null;
        }
    }
}
