/*
 * Abstract base that gives each term node a type, a parent name and a level. None of these
 * properties is marked as a data member.
 */
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term
{
    [DataContract]
    public abstract class Term
    {
        public TermType TermType { get; set; }
        public string ParentName { get; set; }
        public TermElementLevel Level { get; set; }
    }
}
