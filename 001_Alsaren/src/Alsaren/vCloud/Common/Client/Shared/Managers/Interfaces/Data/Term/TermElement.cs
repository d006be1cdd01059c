/*
 * Term with a serialized Name. The explicit base call leaves the level and type at their default
 * values.
 */
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term
{
    [DataContract]
    public class TermElement : Term
    {
        [DataMember]
        public string Name { get; set; }

        public TermElement(string name)
            : base()
        {
            Name = name;
        }
    }
}
