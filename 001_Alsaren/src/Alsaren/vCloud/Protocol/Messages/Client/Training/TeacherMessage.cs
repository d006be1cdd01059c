using System;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 老师信息消息
    /// </summary>
    [Serializable]
    internal class TeacherMessage : DictionaryMessage
    {
        /// <summary>
        /// 老师Id
        /// </summary>
        public string TeacherId { get; set; }

        /// <summary>
        /// 老师用户名
        /// </summary>
        public string TeacherName { get; set; }

        /// <summary>
        /// 老师昵称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 老师姓
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// 老师名字
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// 老师介绍
        /// </summary>
        public string Introduction { get; set; }


        /// <summary>
        /// 老师小头像
        /// </summary>
        /// <value>The avatar.</value>
        public byte[] SmallAvatar { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TeacherMessage" /> class.
        /// </summary>
        /// <param name="teacherId">The teacher identifier.</param>
        /// <param name="teacherName">Name of the teacher.</param>
        /// <param name="nickName">The nick name.</param>
        /// <param name="firstName">The first name.</param>
        /// <param name="lastName">The last name.</param>
        /// <param name="introduction">The introduction.</param>
        /// <param name="smallAvatar">The small avatar.</param>
        public TeacherMessage(string teacherId, string teacherName = "", string nickName = "", string firstName = "",
            string lastName = "", string introduction = "", byte[] smallAvatar = null) :
            base(TrainingTags.TeacherMessage)
        {
            // Every optional string defaults to empty rather than null, so a message built from
            // only an id still carries all seven elements.
            TeacherId = teacherId;
            TeacherName = teacherName;
            NickName = nickName;
            FirstName = firstName;
            LastName = lastName;
            Introduction = introduction;
            // A null avatar is replaced by an empty array, so the buffer element is always present
            // for the reading side.
            SmallAvatar = smallAvatar ?? new byte[0];
            // Every field is written under its own tag. The reading constructor looks up each one
            // by tag, so adding a field means changing both constructors.
            AddMessage(TrainingTags.TeacherId, new StringElement(TeacherId));
            AddMessage(TrainingTags.TeacherName, new StringElement(TeacherName));
            AddMessage(TrainingTags.NickName, new StringElement(NickName));
            AddMessage(TrainingTags.FirstName, new StringElement(FirstName));
            AddMessage(TrainingTags.LastName, new StringElement(LastName));
            AddMessage(TrainingTags.Introduction, new StringElement(Introduction));
            AddMessage(TrainingTags.SmallAvatar, new BufferElement(new ByteBuffer(SmallAvatar)));
        }

        /// <summary>
        /// Rebuilds a teacher from a received message; every tag written above must be present,
        /// since none is optional here.
        /// </summary>
        private TeacherMessage(Message message) : base(message)
        {
            TeacherId = GetElement<StringElement>(TrainingTags.TeacherId).Value;
            TeacherName = GetElement<StringElement>(TrainingTags.TeacherName).Value;
            NickName = GetElement<StringElement>(TrainingTags.NickName).Value;
            FirstName = GetElement<StringElement>(TrainingTags.FirstName).Value;
            LastName = GetElement<StringElement>(TrainingTags.LastName).Value;
            Introduction = GetElement<StringElement>(TrainingTags.Introduction).Value;
            SmallAvatar = GetElement<BufferElement>(TrainingTags.SmallAvatar).Value.GetBytes();
        }

        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static TeacherMessage Convert(Message message)
        {
            // Null on a tag mismatch, so callers can probe message types without catching
            // exceptions.
            if (message.Tag != TrainingTags.TeacherMessage)
                return null;
            return new TeacherMessage(message);
        }
    }
}
