/*
 * Holds a user's registration record (account id, creation time, name, password, first and last
 * name, phone, email and certification id) and maps it to and from a RegistInfo dictionary
 * message. The encoding constructor stores each argument both as a property and as a tagged
 * element, and the private decoding constructor reads the same nine tags back. Convert is the
 * class's public way to decode, and it turns read failures into a logged null.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Login
{
    internal class RegistInfoMessage : DictionaryMessage
    {
        public string Id { get; }

        public DateTime CreateTime { get; }

        public string Name { get; }

        public string Password { get; }

        public string LastName { get; }

        public string FirstName { get; }

        public string Phone { get; }

        public string Email { get; }

        public string CertificationId { get; }

        /// <summary>
        /// Parameter order puts lastName before firstName, so callers passing positional arguments
        /// must keep that order.
        /// </summary>
        public RegistInfoMessage(string id, string name, string password, string lastName, string firstName, string phone, string email, DateTime createTime, string certificationId)
            : base(LoginTags.RegistInfo)
        {
            Id = id;
            CreateTime = createTime;
            AddMessage(LoginTags.AccountId, new StringElement(id));
            AddMessage(LoginTags.CreateTime, new DateTimeElement(createTime));
            Name = name;
            Password = password;
            LastName = lastName;
            FirstName = firstName;
            Phone = phone;
            CertificationId = certificationId;
            Email = email;
            AddMessage(LoginTags.UserName, new StringElement(name));
            AddMessage(LoginTags.UserPassword, new StringElement(password));
            AddMessage(LoginTags.LastName, new StringElement(lastName));
            AddMessage(LoginTags.FirstName, new StringElement(firstName));
            AddMessage(LoginTags.Phone, new StringElement(phone));
            // Uses the CertificationId property, which is already assigned above, so the written
            // value equals the certificationId argument.
            AddMessage(LoginTags.CertificationId, new StringElement(CertificationId));
            AddMessage(LoginTags.Email, new StringElement(email));
        }

        private RegistInfoMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(LoginTags.AccountId).Value;
            CreateTime = GetElement<DateTimeElement>(LoginTags.CreateTime).Value;
            Name = GetElement<StringElement>(LoginTags.UserName).Value;
            Password = GetElement<StringElement>(LoginTags.UserPassword).Value;
            LastName = GetElement<StringElement>(LoginTags.LastName).Value;
            FirstName = GetElement<StringElement>(LoginTags.FirstName).Value;
            Phone = GetElement<StringElement>(LoginTags.Phone).Value;
            CertificationId = GetElement<StringElement>(LoginTags.CertificationId).Value;
            Email = GetElement<StringElement>(LoginTags.Email).Value;
        }

        /// <summary>
        /// A wrong tag returns null without logging. Any exception while reading elements,
        /// including the one thrown for a null message, is logged and also yields null, so callers
        /// need only a null check.
        /// </summary>
        public static RegistInfoMessage Convert(Message message)
        {
            try
            {
                if (message.Tag != LoginTags.RegistInfo)
                {
                    return null;
                }
                return new RegistInfoMessage(message);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"The message is not a {nameof(RegistInfoMessage)}, error:{e}");
            }

            return null;
        }
    }
}
