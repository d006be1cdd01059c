/*
 * Represents a full organization record as a message. It holds the id, description, creation time,
 * name, the creating admin's account, optional country, province and city sub-messages, diagnosis
 * package ids and a work order cap. The sending constructor writes the scalar fields and appends
 * each location sub-message only when it is non-null. It then adds the package ids as a
 * ListElement, followed by the cap. The private parsing constructor mirrors that order and tests
 * HasTag before converting each location, so absent locations come back null.
 * OrganizationNoExpandMessage uses the same AdminTags.Organization tag, so both Convert methods
 * accept the same messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class OrganizationMessage : DictionaryMessage
    {
        /// <summary>
        /// Id has a public setter while the other properties are get-only. Setting it after
        /// construction does not touch the OrganizationId element, which keeps the string passed at
        /// construction.
        /// </summary>
        public string Id { get; set; }

        public string Description { get; }

        public DateTime CreateTime { get; }

        public string Name { get; }
        
        public CountryMessage Country { get;  }

        public ProvinceMessage Province { get;  }

        public CityMessage City { get;  }

        public string CreateAdminAccount { get; }

        public IReadOnlyList<string> DiagnosisPackageIds { get; }

        public int MaxWorkOrderNumber { get;  }
       
        public OrganizationMessage(string id, string description, DateTime createTime, string name, 
                                   CountryMessage countryMessage, ProvinceMessage provinceMessage, CityMessage cityMessage,
                                   string createAdmin, string[] diagnosisPackageIds, int maxWorkOrderNumber)
            : base(AdminTags.Organization)
        {
            Id = id;
            Description = description;
            CreateTime = createTime;
            Name = name;
            Country = countryMessage;
            Province = provinceMessage;
            City = cityMessage;
            CreateAdminAccount = createAdmin;
            MaxWorkOrderNumber = maxWorkOrderNumber;
            
            // The creating admin goes under AdminTags.AccountName, and the organization's own id
            // goes under AdminTags.OrganizationId rather than AdminTags.ID.
            AddMessage(AdminTags.AccountName, new StringElement(CreateAdminAccount));
            AddMessage(AdminTags.OrganizationId, new StringElement(Id));
            AddMessage(AdminTags.ApplyDescription, new StringElement(Description));
            AddMessage(AdminTags.CreateTime, new DateTimeElement(CreateTime));
            AddMessage(AdminTags.Name, new StringElement(name));
            if (Country != null)
            {
                // Location parts are added as whole sub-messages rather than as elements. The
                // parser looks for them under the AdminTags.CountryMessage, ProvinceMessage and
                // CityMessage tags.
                AddMessage(countryMessage);
            }

            if (Province != null)
            {
                AddMessage(provinceMessage);
            }

            if (City != null)
            {
                AddMessage(cityMessage);
            }

            // diagnosisPackageIds is copied into a new List and then enumerated again for the list
            // element, so it must be non-null. An empty array still adds an empty list under
            // AdminTags.DiagnosisPackageIds.
            DiagnosisPackageIds = new List<string>(diagnosisPackageIds);
            ListElement dpList = new ListElement();
            foreach (var dp in diagnosisPackageIds)
            {
                dpList.AddMessage(AdminTags.DiagnosisPackageId, new StringElement(dp));
            }
            AddMessage(AdminTags.DiagnosisPackageIds, dpList);
            AddMessage(AdminTags.MaxWorkOrderNumber, new IntegerElement(maxWorkOrderNumber));
        }

        private OrganizationMessage(Message message) : base(message)
        {
            CreateAdminAccount = GetElement<StringElement>(AdminTags.AccountName).Value;
            Id = GetElement<StringElement>(AdminTags.OrganizationId).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            // HasTag guards each optional part, so a record sent without a country leaves Country
            // null instead of requesting a missing message.
            if (HasTag(AdminTags.CountryMessage))
            {
                Country = CountryMessage.Convert(GetMessage(AdminTags.CountryMessage));
            }

            if (HasTag(AdminTags.ProvinceMessage))
            {
                Province = ProvinceMessage.Convert(GetMessage(AdminTags.ProvinceMessage));
            }

            if (HasTag(AdminTags.CityMessage))
            {
                City = CityMessage.Convert(GetMessage(AdminTags.CityMessage));
            }

            // Entries are cast to StringElement one by one, so a list of two package ids comes
            // back as two strings, and a non-string entry raises InvalidCastException.
            DiagnosisPackageIds = new List<string>(GetElement<ListElement>(AdminTags.DiagnosisPackageIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
            MaxWorkOrderNumber = GetElement<IntegerElement>(AdminTags.MaxWorkOrderNumber).Value;
        }

        public static OrganizationMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.Organization) return null;
            return new OrganizationMessage(message);
        }
    }
}
