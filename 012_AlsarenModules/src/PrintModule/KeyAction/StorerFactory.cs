/*
 * Static registry holding one Storer per store destination; StoreAction and PrintAction look
 * storers up here by destination. Registering a destination again replaces the old storer and logs
 * a warning, and unregistering removes the entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Modules.PrintModule.KeyAction
{
    public class StorerFactory
    {
        private const bool InDebug = true;
        private static readonly IDictionary<StoreDestinationEnum, Storer> StorerProviders = new Dictionary<StoreDestinationEnum, Storer>();

        /// <summary>
        /// Returns a fresh read-only copy of the keys, so later registrations do not change a list
        /// already handed out.
        /// </summary>
        public static ReadOnlyCollection<StoreDestinationEnum> SupportDestinations { get { return StorerProviders.Keys.ToList().AsReadOnly(); } }

        /// <summary>
        /// When register is false the entry for type is removed if present, and provider is
        /// ignored.
        /// </summary>
        public static void RegisterStorerProvider(StoreDestinationEnum type, Storer provider,bool register=true)
        {
            if (register)
            {
                if (StorerProviders != null)
                {
                    if (StorerProviders.ContainsKey(type)) Logger.WriteLineWarning("Screen exporter server aleady has key {0},change it", type);
                    StorerProviders[type] = provider;
                    Logger.WriteLineInfoIf(InDebug, string.Format("Register {0} {1}", type, provider));
                }
            }
            else 
            {
                if (StorerProviders != null && StorerProviders.ContainsKey(type)) {
                    Logger.WriteLineInfoIf(InDebug, string.Format("UnRegister {0} ", type));
                    StorerProviders.Remove(type);
                }
            }            
        }

        /// <summary>
        /// Returns null for an unregistered destination; callers report that case themselves.
        /// </summary>
        public static Storer GetStorer(StoreDestinationEnum type)
        {
            if (StorerProviders != null && StorerProviders.ContainsKey(type))
            {
                return StorerProviders[type];
            }
            return null;
        }
    }    
}
