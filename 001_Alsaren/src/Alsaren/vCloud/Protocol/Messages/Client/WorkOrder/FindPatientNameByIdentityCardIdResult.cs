/*
 * Returns a patient's first and last names as two string elements under the FirstName and LastName
 * tags, in a message tagged FindPatientNameResult. One constructor writes them from values and the
 * other reads them from a received message. Convert builds the type only when the tag matches and
 * returns null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class FindPatientNameByIdentityCardIdResult : DictionaryMessage
    {
        public string FirstName { get; }
        
        public string LastName { get; }

        public FindPatientNameByIdentityCardIdResult(string firstName, string lastName)
            : base(WorkOrderTags.FindPatientNameResult)
        {
            FirstName = firstName;
            AddMessage(WorkOrderTags.FirstName, new StringElement(firstName));

            LastName = lastName;
            AddMessage(WorkOrderTags.LastName, new StringElement(lastName));
        }

        public FindPatientNameByIdentityCardIdResult(Message message)
            : base(message)
        {
            // Each name is fetched by its own tag, so reading does not depend on the order in
            // which the value constructor added them.
            FirstName = this.GetElement<StringElement>(WorkOrderTags.FirstName).Value;
            LastName = this.GetElement<StringElement>(WorkOrderTags.LastName).Value;
        }

        public static FindPatientNameByIdentityCardIdResult Convert(Message message)
        {
            return message.Tag == WorkOrderTags.FindPatientNameResult ? new FindPatientNameByIdentityCardIdResult(message) : null;
        }
    }
}
