/*
 * Groups the category containers of one application, copying the given sequence into its own list.
 * GetContainer returns the first container with a matching mode name, or null; AddContainer does
 * not check for an existing one, so an earlier container with the same mode name keeps winning
 * lookups.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class ParamCategoryContainerCollection
    {
        private readonly List<ParamCategoryContainer> _containers;

        public string ApplicationId { get; private set; }
        public ParamCategoryContainerCollection(string applicationId, IEnumerable<ParamCategoryContainer> containers)
        {
            ApplicationId = applicationId;
            _containers = new List<ParamCategoryContainer>();
            _containers.AddRange(containers);
        }

        public ParamCategoryContainer GetContainer(string modeName)
        {
            return _containers.FirstOrDefault(x => x.ModeName == modeName);
        }

        public void AddContainer(ParamCategoryContainer categoryContainer)
        {
            _containers.Add(categoryContainer);
        }

        public override string ToString()
        {
            return $"Application:{ApplicationId}, #Containers: {_containers.Count}";
        }
    }
}
