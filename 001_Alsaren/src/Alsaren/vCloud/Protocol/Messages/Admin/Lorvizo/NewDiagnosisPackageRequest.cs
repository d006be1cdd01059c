/*
 * Builds and parses the admin request that creates a diagnosis package with a name, description,
 * creating admin id and a list of diagnosis item ids. The public constructor sets each property
 * and adds a matching tagged element, with item ids nested as DiagnosisItemId entries in one list.
 * Convert checks the NewDiagnosisPackage tag and the protected constructor reads all four tags
 * back.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class NewDiagnosisPackageRequest : DictionaryMessage
    {
        public string Name { get; private set; }

        public string Description { get; private set; }

        public string CreateAdminId { get; private set; }

        public IReadOnlyList<string> ItemIds { get; set; }
        public NewDiagnosisPackageRequest(string name, string description, string adminId, string[] itemIds)
            : base(AdminTags.NewDiagnosisPackage)
        {
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));

            Description = description;
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));

            CreateAdminId = adminId;
            AddMessage(AdminTags.AdminId, new StringElement(adminId));

            // The list copies the array, so a null array throws here; an empty array still adds an
            // empty DiagnosisItemIds list element.
            ItemIds = new List<string>(itemIds);
            var itemIdsList = new ListElement();
            // The loop reads the parameter, not ItemIds, so the elements reflect the array as
            // passed in.
            foreach(var itemId in itemIds)
            {
                itemIdsList.AddMessage(AdminTags.DiagnosisItemId, new StringElement(itemId));
            }
            AddMessage(AdminTags.DiagnosisItemIds, itemIdsList);

        }

        protected NewDiagnosisPackageRequest(Message message) : base(message)
        {
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            CreateAdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            // Each entry is cast to StringElement and the list keeps entry order.
            ItemIds = new List<string>(GetElement<ListElement>(AdminTags.DiagnosisItemIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static NewDiagnosisPackageRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.NewDiagnosisPackage)
            {
                return new NewDiagnosisPackageRequest(message);
            }
            return null;
        }
    }
}
