/*
 * Keeps, per probe, the category containers of each application and mode as read from the factory
 * default files, and hands out the one for a probe, application and mode. LoadContainers must run
 * before GetParamCategoryContainer, because the container index is null until then. A request for
 * an application or mode the files did not cover gets a factory default container, which is stored
 * so later requests return that same object.
 */
using Alsaren.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class ParamCategoryConfiguration
    {
        #region Fields

        /// <summary>
        /// Maps probe name to per-application container lists; each LoadContainers call replaces it
        /// wholesale.
        /// </summary>
        protected ParamCategoryContainerCollections Containers;
        private readonly List<string> _probeNames = new List<string>();

        #endregion

        /// <summary>
        /// A null sequence makes AddRange throw ArgumentNullException.
        /// </summary>
        public ParamCategoryConfiguration(IEnumerable<string> probeNames)
        {
            _probeNames.AddRange(probeNames);
        }

        /// <summary>
        /// Each call rebuilds the index from scratch, dropping factory default containers added
        /// since the last load and any edits made to loaded categories.
        /// </summary>
        public void LoadContainers()
        {
            Containers = new ParamCategoryContainerCollections();

            GetContainers(_probeNames);

            Logger.WriteLineInfo("Container loaded.");
        }

        private void GetContainers(IEnumerable<string> probeNames)
        {
            foreach (string probeName in probeNames)
            {
                // A probe name listed twice is loaded only once.
                if (!Containers.Contains(probeName))
                {
                    Containers.AddCollection(probeName, new List<ParamCategoryContainerCollection>());

                    var containers = GetApplicationContainers(probeName);

                    foreach (var applicationContainers in containers)
                    {

                        ParamCategoryContainerCollection applicationCategoryContainers =
                            new ParamCategoryContainerCollection(applicationContainers.Key, applicationContainers.Value);
                        Containers[probeName].Add(applicationCategoryContainers);
                    }
                }
            }
        }

        /// <summary>
        /// Override point for the container source; the default reads the probe's file through
        /// ParamCategoryLoader, keyed by application id.
        /// </summary>
        protected virtual Dictionary<string,List<ParamCategoryContainer>> GetApplicationContainers(string probeName)
        {
            var result = ParamCategoryLoader.LoadContainers(probeName);
            return result;
        }

        /// <summary>
        /// Returns a new, unstored factory default container on every call, unlike
        /// GetParamCategoryContainer.
        /// </summary>
        public ParamCategoryContainer GetDefaultParamCategoryContainer(string probeName, string applicationId,
            string modeName)
        {
            return ParamCategoryContainer.GetFactoryDefaultContainer(probeName, applicationId, modeName);
        }

        public virtual ParamCategoryContainer GetParamCategoryContainer(string probeName, string applicationId,string modeName)
        {
            if(Containers.Contains(probeName))
            {
                var applicationCategoryContainer = Containers[probeName];

                var modeCategoryContainerCollection = applicationCategoryContainer.FirstOrDefault(x => x.ApplicationId == applicationId);
                // Unknown application: a new collection holding only the factory default is added
                // under the probe, so the next request for it finds that container.
                if (modeCategoryContainerCollection == null)
                {
                    var factoryDefaultContainer = ParamCategoryContainer.GetFactoryDefaultContainer(probeName, applicationId, modeName);

                    ParamCategoryContainerCollection modeCategoryContainer = new ParamCategoryContainerCollection(applicationId, new List<ParamCategoryContainer>());
                    modeCategoryContainer.AddContainer(factoryDefaultContainer);
                    Containers[probeName].Add(modeCategoryContainer);
                    return factoryDefaultContainer;
                }
                else
                {
                    var categoryContainer = modeCategoryContainerCollection.GetContainer(modeName);

                    // Unknown mode in a known application: the factory default is stored in that
                    // application's collection.
                    if (categoryContainer == null)
                    {
                        var factoryDefaultContainer =
                            ParamCategoryContainer.GetFactoryDefaultContainer(probeName, applicationId, modeName);

                       modeCategoryContainerCollection.AddContainer(factoryDefaultContainer);
                        return factoryDefaultContainer;
                    }

                    // Ensures at least one preferred category by marking the first; that raises
                    // PropertiesChanged, which the container handles by clearing the flag on the
                    // others.
                    ParamCategory preferredCategory = categoryContainer.Categories.FirstOrDefault(x => x.IsPreferred);
                    if (preferredCategory == null && categoryContainer.Categories.Count > 0)
                    {
                        categoryContainer.Categories[0].IsPreferred = true;
                    }

                    return categoryContainer;
                }
            }
          

            // Reached when the probe is not in the loaded set.
            return null;
        }
    }
}
