/*
 * Represents one organ inside a tutorial category. Its id doubles as its name, and it collects
 * tutorial material sets that are exposed only through a read-only view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Mode.Interfaces.Tutorials
{
    public class TutorialOrganInfo
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string CategoryId { get; private set; }

        private readonly List<ApplicationTutorialMaterial> _subItems;

        public ReadOnlyCollection<ApplicationTutorialMaterial> SubItems
        {
            get { return _subItems.AsReadOnly(); }
        }

        public TutorialOrganInfo(string categoryId, string organId)
        {
            _subItems = new List<ApplicationTutorialMaterial>();

            CategoryId = categoryId;
            Id = organId;
            Name = organId;

        }

        public void AddSubItems(ApplicationTutorialMaterial subItem)
        {
            // Deduplicates by Name rather than Id: a set whose folder name already appears is
            // dropped, keeping the first one added.
            if (_subItems.All(x => x.Name != subItem.Name))
            {
                _subItems.Add(subItem);
            }
        }

        /// <summary>
        /// Returns Id, so list displays show the organ id.
        /// </summary>
        public override string ToString()
        {
            return Id;
        }
    }
}
