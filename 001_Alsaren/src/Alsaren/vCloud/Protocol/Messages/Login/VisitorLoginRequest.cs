/*
 * Visitor login request: the login source as an integer plus an account id and a session id,
 * written to and read from a VisitorLoginRequest message.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Login
{
    internal class VisitorLoginRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public string SessionId { get; }

        public LoginSource Source { get; }

        /// <summary>
        /// Account and session ids default to empty strings, and both are written even when empty,
        /// so the decoder finds all three elements.
        /// </summary>
        public VisitorLoginRequest(LoginSource source, string accountId = "", string sessionId = "")
            : base(LoginTags.VisitorLoginRequest)
        {
            Source = source;
            AccountId = accountId;
            SessionId = sessionId;
            AddMessage(LoginTags.LoginSource, new IntegerElement((int)Source));
            AddMessage(LoginTags.AccountId, new StringElement(AccountId));
            AddMessage(LoginTags.AccountSessionId, new StringElement(SessionId));
        }

        private VisitorLoginRequest(Message message) : base(message)
        {
            // The integer is cast to LoginSource without a range check.
            Source = (LoginSource)GetElement<IntegerElement>(LoginTags.LoginSource).Value;
            AccountId = GetElement<StringElement>(LoginTags.AccountId).Value;
            SessionId = GetElement<StringElement>(LoginTags.AccountSessionId).Value;
        }

        /// <summary>
        /// Any tag other than VisitorLoginRequest gives null.
        /// </summary>
        public static VisitorLoginRequest Convert(Message message)
        {
            if (message.Tag == LoginTags.VisitorLoginRequest)
            {
                return new VisitorLoginRequest(message);
            }

            return null;
        }
    }
}
