/*
 * Defines the login request, its result and the logoff request as dictionary messages keyed by
 * LoginTags. Each type writes its properties as string, integer or bool elements in its value
 * constructor and reads the same keys back in a Message constructor. The static Convert calls that
 * reader only after checking the message tag and yields null on a mismatch. The two request types
 * are built only through protected constructors, so outgoing requests come from derived types,
 * while LoginResult is built directly.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Login
{
    internal class LoginRequest : DictionaryMessage
    {
        public string Name { get; }
        public string Password { get; }
        public LoginSource Source { get; }
        public LoginType Type { get; }
        public bool Force { get; }

        /// <summary>
        /// Protected, so only derived classes create outgoing login requests; force defaults to
        /// false and is still written, so messages built here always contain the ForceLogin
        /// element.
        /// </summary>
        protected LoginRequest(string name, string password, LoginSource source, LoginType type, bool force = false)
            : base(LoginTags.Login)
        {
            Name = name;
            Password = password;
            Source = source;
            Type = type;
            Force = force;
            var nameElement = new StringElement(Name);
            var passwordElement = new StringElement(Password);
            // Enums travel as their int values: for example, a LoginSource member whose value is 2
            // becomes IntegerElement(2) and is cast back to that same member on receipt.
            var sourceElement = new IntegerElement((int)Source);
            var typeElement = new IntegerElement((int)Type);
            var forceElement = new BoolElement(Force);

            AddMessage(LoginTags.UserName, nameElement);
            AddMessage(LoginTags.UserPassword, passwordElement);
            AddMessage(LoginTags.LoginSource, sourceElement);
            AddMessage(LoginTags.LoginType, typeElement);
            AddMessage(LoginTags.ForceLogin, forceElement);
        }

        /// <summary>
        /// Reads back the same five keys the value constructor writes; each lookup is by tag, so
        /// the order of the reads does not have to match the order of the writes.
        /// </summary>
        private LoginRequest(Message message)
            : base(message)
        {
            Name = GetElement<StringElement>(LoginTags.UserName).Value;
            Password = GetElement<StringElement>(LoginTags.UserPassword).Value;
            Source = (LoginSource)GetElement<IntegerElement>(LoginTags.LoginSource).Value;
            Type = (LoginType)GetElement<IntegerElement>(LoginTags.LoginType).Value;
            Force = GetElement<BoolElement>(LoginTags.ForceLogin).Value;
        }

        /// <summary>
        /// The 'new' modifier hides the base Convert, so calling Convert through this type returns
        /// a LoginRequest, or null when the tag is not LoginTags.Login.
        /// </summary>
        public static new LoginRequest Convert(Message message)
        {
            return message.Tag == LoginTags.Login ? new LoginRequest(message) : null;
        }
    }

    internal class LoginResult : DictionaryMessage
    {
        public LoginStatus Status { get; }
        public string AccountId { get; }
        public string AccountSessionId { get; }

        /// <summary>
        /// Public, unlike the request constructors; the status is sent as its integer value and
        /// both ids as strings.
        /// </summary>
        public LoginResult(LoginStatus status, string accountId, string accountSessionId)
            : base(LoginTags.LoginResult)
        {
            Status = status;
            AccountSessionId = accountSessionId;
            AccountId = accountId;
            var statusElement = new IntegerElement((int)Status);
            var accountIdElement = new StringElement(accountId);
            var sessionElement = new StringElement(accountSessionId);

            AddMessage(LoginTags.LoginStatus, statusElement);
            AddMessage(LoginTags.AccountId, accountIdElement);
            AddMessage(LoginTags.AccountSessionId, sessionElement);
        }

        /// <summary>
        /// Protected so a derived result type can reuse this parsing; the reads are by tag, so
        /// reading AccountId before Status is harmless.
        /// </summary>
        protected LoginResult(Message message)
            : base(message)
        {
            AccountId = GetElement<StringElement>(LoginTags.AccountId).Value;
            Status = (LoginStatus)GetElement<IntegerElement>(LoginTags.LoginStatus).Value;
            AccountSessionId = GetElement<StringElement>(LoginTags.AccountSessionId).Value;
        }

        public static new LoginResult Convert(Message message)
        {
            return message.Tag == LoginTags.LoginResult ? new LoginResult(message) : null;
        }
    }

    /// <summary>
    /// Carries the same name, password, source and type keys as LoginRequest but no ForceLogin
    /// element, under the LoginTags.Logoff message tag.
    /// </summary>
    internal class LogoffRequest : DictionaryMessage
    {

        public string Name { get; }
        public string Password { get; }
        public LoginSource Source { get; }
        public LoginType Type { get; }

        /// <summary>
        /// Protected, so only derived classes build outgoing logoff requests.
        /// </summary>
        protected LogoffRequest(string name, string password, LoginSource source, LoginType type)
            : base(LoginTags.Logoff)
        {
            Name = name;
            Password = password;
            Source = source;
            Type = type;
            var nameElement = new StringElement(Name);
            var passwordElement = new StringElement(Password);
            var sourceElement = new IntegerElement((int)Source);
            var typeElement = new IntegerElement((int)Type);

            AddMessage(LoginTags.UserName, nameElement);
            AddMessage(LoginTags.UserPassword, passwordElement);
            AddMessage(LoginTags.LoginSource, sourceElement);
            AddMessage(LoginTags.LoginType, typeElement);
        }

        private LogoffRequest(Message message)
            : base(message)
        {
            Name = GetElement<StringElement>(LoginTags.UserName).Value;
            Password = GetElement<StringElement>(LoginTags.UserPassword).Value;
            Source = (LoginSource)GetElement<IntegerElement>(LoginTags.LoginSource).Value;
            Type = (LoginType)GetElement<IntegerElement>(LoginTags.LoginType).Value;
        }

        /// <summary>
        /// Returns null for any tag other than LoginTags.Logoff, so a caller can try several
        /// Convert methods in turn and keep the first non-null result.
        /// </summary>
        public static new LogoffRequest Convert(Message message)
        {
            return message.Tag == LoginTags.Logoff ? new LogoffRequest(message) : null;
        }
    }
}
