/*
 * Keeps the process-wide set of client plugins, the one marked active, and a table of factory
 * delegates keyed by PluginType. The static constructor seeds the list with MyPlugin, and with
 * SystemSettingPlugin when the login source is PersonalComputer. Other plugins are created and
 * removed only through SychronizePlugins, and each type it is given must first have a creator from
 * RegisterClientPluginCreator, or the call throws. List changes are re-raised to subscribers as
 * PluginCollectionChanged. ClearCache drops everything except the two seeded plugins, and Dispose
 * disposes all plugins and forgets the creators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers
{
    internal static class ClientPluginContainer
    {
        #region Static Fields

        /// <summary>
        /// The list is built with OnPluginCollectionChangedCallback, so the changes it reports
        /// reach PluginCollectionChanged subscribers.
        /// </summary>
        private static readonly NotificationList<IClientPlugin>
            _availablePlugins = new NotificationList<IClientPlugin>(OnPluginCollectionChangedCallback);

        /// <summary>
        /// At most one creator per PluginType, because RegisterClientPluginCreator rejects a second
        /// one for the same key.
        /// </summary>
        private static readonly Dictionary<PluginType, Func<IClientPlugin>>
            _clientPluginCreators = new Dictionary<PluginType, Func<IClientPlugin>>();

        private static IClientPlugin _activePlugin;

        #endregion

        #region Static Properties

        public static IEnumerable<IClientPlugin> AvailablePlugins
        {
            get { return _availablePlugins; }
        }

        public static IClientPlugin ActivePlugin
        {
            get { return _activePlugin; }
            // Acts only when the value differs. It clears Active on the old plugin before setting
            // it on the new one, so this property never leaves two plugins flagged by it.
            // Assigning null deactivates the current plugin and leaves none active.
            set
            {
                if (_activePlugin != value)
                {
                    if (_activePlugin != null)
                    {
                        _activePlugin.Active = false;
                    }
                    _activePlugin = value;
                    if (_activePlugin != null)
                    {
                        _activePlugin.Active = true;
                    }
                }
            }
        }

        #endregion

        #region Static Events
        public static event EventHandler<CollectionChangedArgs<IClientPlugin>> PluginCollectionChanged;

        #endregion

        #region Constructors




        /// <summary>
        /// Runs on first use of the class and reads IPlatformManager from AppManager, so AppManager
        /// must be able to supply that manager before any member here is touched.
        /// </summary>
        static ClientPluginContainer()
        {
            _availablePlugins.Add(new MyPlugin());
            if (AppManager.Instance.GetManager<IPlatformManager>().LoginSource==LoginSource.PersonalComputer)
            {
                _availablePlugins.Add(new SystemSettingPlugin());
            }

        }


        #endregion

        #region Event Callbacks
        private static void OnPluginCollectionChangedCallback(object sender, CollectionChangedArgs<IClientPlugin> e)
        {
            PluginCollectionChanged?.Invoke(sender, e);
        }


        #endregion

        #region Static Methods

        /// <summary>
        /// Registering the same PluginType twice throws DuplicateNameException. The creator itself
        /// is stored without a null check and is only invoked later, in SychronizePlugins.
        /// </summary>
        public static void RegisterClientPluginCreator(PluginType featureName, Func<IClientPlugin> pluginCreator)
        {
            if (_clientPluginCreators.ContainsKey(featureName))
            {
                throw new System.Data.DuplicateNameException($"Client plugin {featureName} has existed.");
            }
            _clientPluginCreators.Add(featureName, pluginCreator);
        }

        public static void SychronizePlugins(IEnumerable<PluginType> addedPluginTypes, IEnumerable<PluginType> removedPluginTypes)
        {
            // A snapshot taken before any change, so every lookup below sees the list as it was on
            // entry. For example, a type listed twice in addedPluginTypes gets two instances, and
            // a type that is newly added in this call is not found for removal.
            var currentPlugins = _availablePlugins.ToList();
            using (_availablePlugins.LockOnCollectionChanged())
            {
                foreach (var pluginType in addedPluginTypes)
                {
                    // An unregistered type throws NullReferenceException at that point, and any
                    // plugins added earlier in the loop stay in the list.
                    if (!_clientPluginCreators.ContainsKey(pluginType))
                    {
                        throw new NullReferenceException("Can not find plugin creator");
                    }
                    if (currentPlugins.FirstOrDefault(x => x.Type == pluginType) == null)
                    {
                        var creator = _clientPluginCreators[pluginType];
                        _availablePlugins.Add(creator());
                    }
                }

                foreach (var pluginType in removedPluginTypes)
                {
                    // Removal also requires a registered creator, although the creator is not used
                    // here.
                    if (!_clientPluginCreators.ContainsKey(pluginType))
                    {
                        throw new NullReferenceException("Can not find plugin creator");
                    }
                    var plugin = currentPlugins.FirstOrDefault(x => x.Type == pluginType);
                    if (plugin != null)
                    {
                        // The removed plugin is only taken out of the list and is not disposed
                        // here, unlike in ClearCache.
                        _availablePlugins.Remove(plugin);
                    }
                }
            }
        }

        public static void Dispose()
        {
            foreach (var plugin in _availablePlugins)
            {
                // Each failure is logged and the loop continues, so one faulty plugin does not
                // stop the others from being disposed.
                try
                {
                    plugin.Dispose();
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"Plugin {plugin.Type} dispose exception : {ex}");
                }
            }
            // Only the creators are cleared; the disposed plugins remain in _availablePlugins.
            _clientPluginCreators.Clear();
        }

        public static void ClearCache()
        {
            // Walks from the end so that removing entry i does not shift entries not yet visited.
            // For example, with 3 items it visits indexes 2, 1 and 0.
            for (int i = _availablePlugins.Count - 1; i >= 0; i--)
            {
                var plugin = _availablePlugins[i];
                // The two plugins seeded by the static constructor survive a cache clear.
                if ((plugin is MyPlugin) || (plugin is SystemSettingPlugin))
                {
                    continue;
                }

                plugin.Dispose();
                _availablePlugins.Remove(plugin);
            }
        }
        #endregion
    }
}
