/*
 * Carries a teacher's profile: IDs, names, an introduction and a small avatar image as raw bytes.
 * The public constructor copies the arguments into properties and then writes each property under
 * its tag, wrapping the avatar in a ByteBuffer inside a BufferElement. The message-based
 * constructor, used by Convert, reads every tag back and takes the avatar bytes from the buffer
 * with GetBytes.
 */
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Training
{
    internal class AdminTeacherMessage : DictionaryMessage
    {

        public string TeacherId { get; set; }
        public string TeacherName { get; set; }
        public string NickName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Introduction { get; set; }
        /// <summary>
        /// The setters are public, but changing a property after construction does not change the
        /// elements already added. The outgoing message keeps the values the constructor wrote.
        /// </summary>
        public byte[] SmallAvatar { get; set; }

        public AdminTeacherMessage(
            string teacherId,
            string teacherName, 
            string nickName, 
            string firstName, 
            string lastName,
            string introduction, 
            byte[] smallAvatar)
            : base(AdminTags.AdminTeacherMessage)
        {
            TeacherId = teacherId;
            TeacherName = teacherName;
            NickName = nickName;
            FirstName = firstName;
            LastName = lastName;
            Introduction = introduction;
            // A null avatar becomes an empty array, so the buffer element below is always built
            // from an array.
            SmallAvatar = smallAvatar ?? new byte[0];

            AddMessage(AdminTags.TeacherId, new StringElement(TeacherId));
            AddMessage(AdminTags.TeacherName, new StringElement(TeacherName));
            AddMessage(AdminTags.NickName, new StringElement(NickName));
            AddMessage(AdminTags.FirstName, new StringElement(FirstName));
            AddMessage(AdminTags.LastName, new StringElement(LastName));
            AddMessage(AdminTags.Introduction, new StringElement(Introduction));
            AddMessage(AdminTags.SmallAvatar, new BufferElement(new ByteBuffer(SmallAvatar)));
        }

        public AdminTeacherMessage(Message message) : base(message)
        {
            TeacherId = GetElement<StringElement>(AdminTags.TeacherId).Value;
            TeacherName = GetElement<StringElement>(AdminTags.TeacherName).Value;
            NickName = GetElement<StringElement>(AdminTags.NickName).Value;
            FirstName = GetElement<StringElement>(AdminTags.FirstName).Value;
            LastName = GetElement<StringElement>(AdminTags.LastName).Value;
            Introduction = GetElement<StringElement>(AdminTags.Introduction).Value;
            SmallAvatar = GetElement<BufferElement>(AdminTags.SmallAvatar).Value.GetBytes();
        }

        public static AdminTeacherMessage Convert(Message message)
        {
            return message.Tag != AdminTags.AdminTeacherMessage ? null : new AdminTeacherMessage(message);
        }
    }

}
