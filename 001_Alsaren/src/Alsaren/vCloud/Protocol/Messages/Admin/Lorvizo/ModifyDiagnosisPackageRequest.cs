/*
 * Builds and parses the admin message that changes an existing diagnosis package: its id, name,
 * description and the ids of the items it holds. The public constructor sets each property and
 * adds a matching tagged element, with the item ids nested in one list element. Convert checks the
 * message tag and then the private constructor reads the same tags back, so any new field must be
 * written and read under one tag in both constructors.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class ModifyDiagnosisPackageRequest : DictionaryMessage
    {

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public IReadOnlyList<string> ItemIds { get; set; }
        public ModifyDiagnosisPackageRequest(string id, string name, string description, string[] itemIds)
            : base(AdminTags.ModifyDiagnosisPackage)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));

            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));

            Description = description;
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));

            // The list copies the caller's array, so later edits to that array do not change
            // ItemIds; a null array throws here, and an empty one still adds an empty
            // DiagnosisItemIds list.
            ItemIds = new List<string>(itemIds);
            var itemIdsList = new ListElement();
            foreach(var itemId in itemIds)
            {
                itemIdsList.AddMessage(AdminTags.DiagnosisItemId, new StringElement(itemId));
            }
            AddMessage(AdminTags.DiagnosisItemIds, itemIdsList);

        }

        private ModifyDiagnosisPackageRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            // Each list entry is cast to StringElement, so an entry of any other element type
            // makes decoding throw an InvalidCastException.
            ItemIds = new List<string>(GetElement<ListElement>(AdminTags.DiagnosisItemIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        /// <summary>
        /// Returns null rather than throwing when the tag differs, so callers can try several
        /// Convert methods in turn and must check for null.
        /// </summary>
        public static ModifyDiagnosisPackageRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.ModifyDiagnosisPackage)
            {
                return new ModifyDiagnosisPackageRequest(message);
            }
            return null;
        }
    }
}
