/*
 * Groups tutorial organs under one category id, which doubles as its display name. Organs are
 * added through AddOrganInfo and exposed only as a read-only view of the private list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Alsaren.Mode.Interfaces.Tutorials
{
    public class TutorialCategoryInfo
    {
        public string Id { get; private set; }
        public string Name { get; private set; }

        private readonly List<TutorialOrganInfo> _oragns;
        public ReadOnlyCollection<TutorialOrganInfo> Oragns
        {
            get { return _oragns.AsReadOnly(); }
        }

        public TutorialCategoryInfo(string id)
        {
            Id = id;
            Name = id;
            _oragns = new List<TutorialOrganInfo>();
        }

        public void AddOrganInfo(TutorialOrganInfo organInfo)
        {
            // Skips an organ whose Id is already present, so the first one added with a given Id
            // wins.
            if (_oragns.All(x => x.Id != organInfo.Id))
            {
                _oragns.Add(organInfo);
            }
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
