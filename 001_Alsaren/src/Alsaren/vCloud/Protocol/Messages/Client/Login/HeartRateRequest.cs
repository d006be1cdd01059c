/*
 * Carries an account session Id in a message tagged LoginTags.Hartrate, written and read under
 * LoginTags.AccountSessionId. Convert returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Login
{
    /// <summary>
    /// 心率检测
    /// </summary>
    internal class HeartRateRequest : DictionaryMessage
    {
        /// <summary>
        /// 账户会话Id
        /// </summary>
        public string AccountSessionId { get; }

        public HeartRateRequest(string accountSessionId): base(LoginTags.Hartrate)
        {
            AccountSessionId = accountSessionId;
            // The element wraps the constructor argument, the same value just stored in
            // AccountSessionId.
            var accountSessionId1 = new StringElement(accountSessionId);

            AddMessage(LoginTags.AccountSessionId, accountSessionId1);
        }

        private HeartRateRequest(Message message) : base(message)
        {
            AccountSessionId = GetElement<StringElement>(LoginTags.AccountSessionId).Value;
        }

        public static HeartRateRequest Convert(Message message)
        {
            return message.Tag != LoginTags.Hartrate ? null : new HeartRateRequest(message);
        }
    }
}
