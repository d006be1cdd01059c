using System;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client.Storage;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 学员信息消息
    /// </summary>
    [Serializable]
    internal class StudentMessage : DictionaryMessage
    {
        /// <summary>
        /// 学员Id
        /// </summary>
        public string StudentId { get; set; }

        /// <summary>
        /// 学员姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 学员是否发言
        /// </summary>
        public bool IsNoSpeaking { get; set; }

        /// <summary>
        /// 学员是否助教
        /// </summary>
        public bool IsAssistant { get; set; }

        /// <summary>
        /// 学员小头像
        /// </summary>
        /// <value>The avatar.</value>
        public byte[] SmallAvatar { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StudentMessage"/> class.
        /// </summary>
        /// <param name="studentId">Identifier of the student.</param>
        /// <param name="name">The name.</param>
        /// <param name="isNoSpeaking">if set to <c>true</c> [is no speaking].</param>
        /// <param name="isAssistant">if set to <c>true</c> [is assistant].</param>
        /// <param name="smallAvatar">The small avatar.</param>
        public StudentMessage(string studentId, string name, bool isNoSpeaking, bool isAssistant, byte[] smallAvatar) :
            base(TrainingTags.StudentMessage)
        {
            // Properties are set first so that the elements added below are built from the same
            // values, including the avatar after its null substitution.
            StudentId = studentId;
            Name = name;
            IsNoSpeaking = isNoSpeaking;
            IsAssistant = isAssistant;
            // A null avatar becomes an empty array, so a buffer element is always written and the
            // reading constructor always finds one to read.
            SmallAvatar = smallAvatar ?? new byte[0];
            AddMessage(TrainingTags.StudentId, new StringElement(StudentId));
            AddMessage(TrainingTags.Name, new StringElement(Name));
            AddMessage(TrainingTags.IsNoSpeaking, new BoolElement(IsNoSpeaking));
            AddMessage(TrainingTags.IsAssistant, new BoolElement(IsAssistant));
            AddMessage(TrainingTags.SmallAvatar, new BufferElement(new ByteBuffer(SmallAvatar)));
        }

        /// <summary>
        /// Rebuilds the student from a received message. Every tag written by the public
        /// constructor must be present, because each field is read without a presence check.
        /// </summary>
        private StudentMessage(Message message) : base(message)
        {
            StudentId = GetElement<StringElement>(TrainingTags.StudentId).Value;
            Name = GetElement<StringElement>(TrainingTags.Name).Value;
            IsNoSpeaking = GetElement<BoolElement>(TrainingTags.IsNoSpeaking).Value;
            IsAssistant = GetElement<BoolElement>(TrainingTags.IsAssistant).Value;
            SmallAvatar = GetElement<BufferElement>(TrainingTags.SmallAvatar).Value.GetBytes();
        }


        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static StudentMessage Convert(Message message)
        {
            // Any other tag gives null rather than an exception, so callers can try several
            // Convert methods in turn on one message.
            if (message.Tag != TrainingTags.StudentMessage)
                return null;
            return new StudentMessage(message);
        }
    }
}
