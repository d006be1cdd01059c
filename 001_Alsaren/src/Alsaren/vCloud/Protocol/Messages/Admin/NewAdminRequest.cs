/*
 * Builds and parses a request to create an administrator account, including the feature ids the
 * new admin gets. Outgoing values are stored as properties and written as tagged string elements.
 * The feature ids are nested in a ListElement in which every entry uses the AdminTags.ID key. The
 * parsing constructor is private, so a received Message becomes a NewAdminRequest only through
 * Convert, which returns null for other tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class NewAdminRequest : DictionaryMessage
    {
        public string Name { get;}

        public string Password { get; }

        public string LastName { get; }

        public string FirstName { get; }

        public string Phone { get; }

        public string Email { get; }

        public IReadOnlyList<string> FeatureIds { get; }
        
        public NewAdminRequest(string name, string password, string firstName, string lastName,
                               string phone, string email, IEnumerable<string> featureIds)
            : base(AdminTags.NewAdmin)
        {
            Name = name;
            Password = password;
            LastName = lastName;
            FirstName = firstName;
            Phone = phone;
            Email = email;

            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.Password, new StringElement(password));
            AddMessage(AdminTags.LastName, new StringElement(lastName));
            AddMessage(AdminTags.FirstName, new StringElement(firstName));
            AddMessage(AdminTags.Phone, new StringElement(phone));
            AddMessage(AdminTags.Email, new StringElement(email));

            // featureIds is enumerated twice: once to copy it into FeatureIds and once to fill the
            // list element. The property holds its own List copy, not the caller's sequence, and
            // featureIds must be non-null.
            FeatureIds = new List<string>(featureIds);
            ListElement listElement = new ListElement();
            foreach (var featureId in featureIds)
            {
                // The key on each entry is not used when parsing; only the elements are read back.
                // So ids "a" and "b" come back as a two-item FeatureIds holding "a" and "b".
                listElement.AddMessage(AdminTags.ID, new StringElement(featureId));
            }
            AddMessage(AdminTags.FeatureIds, listElement);
        }

        private NewAdminRequest(Message message) : base(message)
        {
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Password = GetElement<StringElement>(AdminTags.Password).Value;
            LastName = GetElement<StringElement>(AdminTags.LastName).Value;
            FirstName = GetElement<StringElement>(AdminTags.FirstName).Value;
            Phone = GetElement<StringElement>(AdminTags.Phone).Value;
            Email = GetElement<StringElement>(AdminTags.Email).Value;
            // Every list entry is cast to StringElement, so an entry of any other element type
            // raises InvalidCastException.
            FeatureIds = new List<string>(GetElement<ListElement>(AdminTags.FeatureIds).Value.Select(x => ((StringElement) x.Element).Value).ToArray());
        }
        
        public static NewAdminRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.NewAdmin) return null;

            return new NewAdminRequest(message);
        }
    }
}
