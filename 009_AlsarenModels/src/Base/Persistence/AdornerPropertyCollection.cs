/*
 * Keeps adorner properties keyed by name, so each name appears at most once; enumeration and
 * ToList yield the stored properties, and a lookup by an unknown name gives null instead of
 * throwing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Models.Base.Persistence {
    public class AdornerPropertyCollection : IEnumerable<AdornerProperty> {
        private readonly Dictionary<string, AdornerProperty> _items;

        public AdornerProperty this[string name]
        {
            get
            {
                if (_items.ContainsKey(name))
                {
                    return _items[name];
                }
                return null;
            }
        }

        public AdornerPropertyCollection()
        {
            _items = new Dictionary<string, AdornerProperty>();
        }

        /// <summary>
        /// Throws on a name already present, as Dictionary.Add does; AddRange skips such names
        /// instead.
        /// </summary>
        public void Add(AdornerProperty property)
        {
            _items.Add(property.Name,property);
        }

        public void AddRange(IEnumerable<AdornerProperty> properties)
        {
            // Names already stored win over incoming ones, and because Where is evaluated lazily
            // during the loop, a repeated name inside the input is also skipped once its first
            // occurrence has been added.
            foreach (var property in properties.Where(adornerProperty => !_items.ContainsKey(adornerProperty.Name)))
            {
                _items.Add(property.Name,property);
            }
        }

        public IEnumerator<AdornerProperty> GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IList<AdornerProperty> ToList()
        {
            return _items.Values.ToList();
        }

    }
}
