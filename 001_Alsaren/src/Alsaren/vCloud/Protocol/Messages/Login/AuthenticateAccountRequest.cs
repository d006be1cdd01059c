/*
 * Defines the account-authentication request and its reply as tag-keyed dictionary messages. Each
 * type has a public constructor that stores its values both as properties and as elements under
 * LoginTags keys. Each also has a non-public constructor that reads the same keys back from a
 * received Message. A static Convert runs that reader only when the message tag matches and
 * returns null otherwise.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Login
{
    internal class AuthenticateAccountRequest : DictionaryMessage
    {
        public string Name { get; }
        public string Password { get; }
        public LoginType Type { get; }

        /// <summary>
        /// Sending side: the three keys written here are the ones the Message constructor below
        /// reads, so adding a field means changing both constructors together.
        /// </summary>
        public AuthenticateAccountRequest(string name, string password, LoginType type)
            : base(LoginTags.AuthenticateAccount)
        {
            Name = name;
            Password = password;
            Type = type;
            var nameElement = new StringElement(Name);
            var passwordElement = new StringElement(Password);
            var typeElement = new IntegerElement((int)Type);

            AddMessage(LoginTags.UserName, nameElement);
            AddMessage(LoginTags.UserPassword, passwordElement);
            AddMessage(LoginTags.LoginType, typeElement);
        }

        private AuthenticateAccountRequest(Message message)
            : base(message)
        {
            Name = GetElement<StringElement>(LoginTags.UserName).Value;
            Password = GetElement<StringElement>(LoginTags.UserPassword).Value;
            // The cast accepts any integer, so a number with no named LoginType member still
            // becomes a LoginType value rather than failing.
            Type = (LoginType)GetElement<IntegerElement>(LoginTags.LoginType).Value;
        }

        public static new AuthenticateAccountRequest Convert(Message message)
        {
            return message.Tag == LoginTags.AuthenticateAccount ? new AuthenticateAccountRequest(message) : null;
        }
    }

    internal class AuthenticateAccountResult : DictionaryMessage
    {
        public AuthenticateStatus Status { get; }

        public AuthenticateAccountResult(AuthenticateStatus status) 
            : base(LoginTags.AuthenticateAccountResult)
        {
            Status = status;
            var statusElement = new IntegerElement((int)Status);

            // The status is keyed by LoginTags.LogoffStatus, and the reading constructor looks up
            // that same key, so the two must change together.
            AddMessage(LoginTags.LogoffStatus, statusElement);
        }

        protected AuthenticateAccountResult(Message message)
            : base(message)
        {
            Status = (AuthenticateStatus)GetElement<IntegerElement>(LoginTags.LogoffStatus).Value;
        }

        public static new AuthenticateAccountResult Convert(Message message)
        {
            return message.Tag == LoginTags.AuthenticateAccountResult ? new AuthenticateAccountResult(message) : null;
        }
    }
}
