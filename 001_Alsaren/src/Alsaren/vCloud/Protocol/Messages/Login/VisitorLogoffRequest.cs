/*
 * Visitor logoff request carrying the account id and login source, encoded into a
 * VisitorLogoffRequest message and decoded by the same two tags.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Login
{
    internal class VisitorLogoffRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public LoginSource Source { get; }

        /// <summary>
        /// Unlike the login request, both values are required here; the source travels as its
        /// integer value.
        /// </summary>
        public VisitorLogoffRequest(string accountId, LoginSource source) : base(LoginTags.VisitorLogoffRequest)
        {
            AccountId = accountId;
            AddMessage(LoginTags.AccountId, new StringElement(AccountId));
            Source = source;
            AddMessage(LoginTags.LoginSource, new IntegerElement((int)Source));
        }

        private VisitorLogoffRequest(Message message) : base(message)
        {
            AccountId = GetElement<StringElement>(LoginTags.AccountId).Value;
            Source = (LoginSource)GetElement<IntegerElement>(LoginTags.LoginSource).Value;
        }

        /// <summary>
        /// Returns null for any other tag, without throwing.
        /// </summary>
        public static VisitorLogoffRequest Convert(Message message)
        {
            if (message.Tag == LoginTags.VisitorLogoffRequest)
            {
                return new VisitorLogoffRequest(message);
            }

            return null;
        }
    }
}
