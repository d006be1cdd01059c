/*
 * Wraps a terminal DataMessage in a reply tagged GetTerminalDataSuccess. The data is added as a
 * nested message and read back by its tag through DataMessage.Convert, which Convert reaches only
 * for the matching outer tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class GetDataSuccess : DictionaryMessage
    {
        /// <summary>
        /// Setting Data after construction changes only this property, not the nested message that
        /// was already added.
        /// </summary>
        public DataMessage Data { get; set; }

        public GetDataSuccess(DataMessage data) : base(LorvizoTags.GetTerminalDataSuccess)
        {
            Data = data;
            AddMessage(data);
        }

        private GetDataSuccess(Message message) : base(message)
        {
            // Fetched by LorvizoTags.TerminalData, which must be the tag DataMessage itself is
            // written under.
            Data = DataMessage.Convert(GetMessage(LorvizoTags.TerminalData));
        }

        public static GetDataSuccess Convert(Message message)
        {
            if (message.Tag == LorvizoTags.GetTerminalDataSuccess)
            {
                return new GetDataSuccess(message);
            }
            return null;

        }
    }
}
