/*
 * Leaf term that holds a description and a summary. The constructor sets the level, which defaults
 * to User, and sets the type to Item. It has no Name.
 */
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term
{
    [DataContract]
    public class TermItem : Term
    {
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Summary { get; set; }

        public TermItem(string description, string summary, TermElementLevel level = TermElementLevel.User)
        {
            Description = description;
            Summary = summary;
            Level = level;
            TermType = TermType.Item;
        }
    }
}
