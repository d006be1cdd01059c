using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 更新学员状态消息
    /// </summary>
    [Serializable]
    internal class StudnetSpeakingStateMessage : DictionaryMessage
    {
        /// <summary>
        /// 学员Id
        /// </summary>
        public string StudentId { get; }

        /// <summary>
        /// 学员状态
        /// </summary>
        /// <value>The state of the student.</value>
        public StudentState StudentState { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StudnetSpeakingStateMessage" /> class.
        /// </summary>
        /// <param name="studentId">The student identifier.</param>
        /// <param name="studentState">State of the student.</param>
        public StudnetSpeakingStateMessage(string studentId, StudentState studentState) : base(
            TrainingTags.StudnetSpeakingStateMessage)
        {
            // The state travels as its integer value, so the enum's numeric values must stay the
            // same on both ends of the connection.
            StudentId = studentId;
            StudentState = studentState;
            AddMessage(TrainingTags.StudentId, new StringElement(StudentId));
            AddMessage(TrainingTags.StudentState, new IntegerElement((int) StudentState));
        }

        private StudnetSpeakingStateMessage(Message message) : base(message)
        {
            StudentId = GetElement<StringElement>(TrainingTags.StudentId).Value;
            // The cast does not check the range: an integer with no matching StudentState member
            // still comes back as that number.
            StudentState = (StudentState) GetElement<IntegerElement>(TrainingTags.StudentState).Value;
        }

        /// <summary>
        /// Converts the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>StudnetSpeakingStateMessage.</returns>
        public static StudnetSpeakingStateMessage Convert(Message message)
        {
            // Null on a tag mismatch lets a dispatcher try this type alongside the other training
            // messages.
            if (message.Tag != TrainingTags.StudnetSpeakingStateMessage)
                return null;
            return new StudnetSpeakingStateMessage(message);
        }
    }
}
