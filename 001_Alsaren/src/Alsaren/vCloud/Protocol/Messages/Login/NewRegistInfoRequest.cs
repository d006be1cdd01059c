/*
 * Holds a registration request and its reply. The request nests a full RegistInfoMessage built
 * from the caller's fields, while the result carries only a RegistStatus as an integer.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Login
{
    internal class NewRegistInfoRequest : DictionaryMessage
    {
        public RegistInfoMessage ApplyInfo { get; }

        public NewRegistInfoRequest(string id, string name, string password, string firstName, string lastName,
            string phone, string certificationId)
            : base(LoginTags.NewRegistInfo)
        {
            // Email is sent empty, and the creation time is stamped here in UTC, so CreateTime
            // reflects when the request object was built.
            ApplyInfo = new RegistInfoMessage(id, name, password, lastName, firstName, phone,
                string.Empty, System.DateTime.UtcNow, certificationId);
            AddMessage(ApplyInfo);
        }

        private NewRegistInfoRequest(Message message) : base(message)
        {
            // Looks up the nested message under LoginTags.RegistInfo, the tag RegistInfoMessage is
            // built with. Convert returns null on a wrong tag or a read failure, so ApplyInfo may
            // be null.
            ApplyInfo = RegistInfoMessage.Convert(GetMessage(LoginTags.RegistInfo));
        }

        public static NewRegistInfoRequest Convert(Message message)
        {
            if (message.Tag != LoginTags.NewRegistInfo)
            {
                return null;
            }
            return new NewRegistInfoRequest(message);
        }
    }

    internal class NewRegistInfoResult : DictionaryMessage
    {
        public RegistStatus RegistStatus { get; }

        public NewRegistInfoResult(RegistStatus status) : base(LoginTags.NewRegistInfoResult)
        {
            RegistStatus = status;
            AddMessage(LoginTags.RegistStatus, new IntegerElement((int) RegistStatus));
        }

        /// <summary>
        /// This decoding constructor is public and does not check the tag itself; Convert does.
        /// </summary>
        public NewRegistInfoResult(Message message) : base(message)
        {
            RegistStatus = (RegistStatus) GetElement<IntegerElement>(LoginTags.RegistStatus).Value;
        }

        public static NewRegistInfoResult Convert(Message message)
        {
            if (message.Tag != LoginTags.NewRegistInfoResult)
            {
                return null;
            }
            return new NewRegistInfoResult(message);
        }
    }
}
