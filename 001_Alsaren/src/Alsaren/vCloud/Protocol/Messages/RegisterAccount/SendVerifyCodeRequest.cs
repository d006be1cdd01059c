/*
 * Defines the request asking for a verification code to be sent. It carries the registration info
 * and client language as strings and the category as an integer, under RegisterAccountTags keys.
 * The private Message constructor reads those keys back, and Convert uses it only for the
 * SendVerifyCodeRequest tag, returning null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.RegisterAccount
{
    public class SendVerifyCodeRequest : DictionaryMessage
    {
        public RegistInfoCategory RegistInfoCategory { get; }
        public string RegistInfo { get; }
        public string ClientLanguage { get; }

        /// <summary>
        /// Unlike the other registration requests, no account name or code is sent; only the three
        /// elements read back by the constructor below are written.
        /// </summary>
        public SendVerifyCodeRequest(string registInfo, RegistInfoCategory registInfoCategory, string clientLanguage)
            : base(RegisterAccountTags.SendVerifyCodeRequest)
        {
            RegistInfo = registInfo;
            AddMessage(RegisterAccountTags.RegistInfo, new StringElement(registInfo));
            RegistInfoCategory = registInfoCategory;
            AddMessage(RegisterAccountTags.RegistInfoCategory, new IntegerElement((int)registInfoCategory));
            ClientLanguage = clientLanguage;
            AddMessage(RegisterAccountTags.ClientLanguage, new StringElement(clientLanguage));
        }

        private SendVerifyCodeRequest(Message message) 
            : base(message)
        {
            RegistInfo = GetElement<StringElement>(RegisterAccountTags.RegistInfo).Value;
            RegistInfoCategory = (RegistInfoCategory)GetElement<IntegerElement>(RegisterAccountTags.RegistInfoCategory).Value;
            ClientLanguage = GetElement<StringElement>(RegisterAccountTags.ClientLanguage).Value;
        }

        public static new SendVerifyCodeRequest Convert(Message message)
        {
            return message.Tag == RegisterAccountTags.SendVerifyCodeRequest ? new SendVerifyCodeRequest(message) : null;
        }
    }
}
