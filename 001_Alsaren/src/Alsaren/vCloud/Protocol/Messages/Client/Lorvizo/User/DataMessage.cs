using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    /// <summary>
    /// 终端数据信息消息
    /// </summary>
    [Serializable]
    internal class DataMessage : DictionaryMessage
    {
        /// <summary>
        /// 病人信息
        /// </summary>
        /// <value>The patients.</value>
        public PatientDocMessage PatientInfo { get; }

        /// <summary>
        /// 数据评论
        /// </summary>
        /// <value>数据评论</value>
        public IReadOnlyList<DataCommentMessage> Comments { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataMessage" /> class.
        /// </summary>
        /// <param name="patientInfo">病人信息</param>
        /// <param name="comments">评论信息。</param>
        public DataMessage(PatientDocMessage patientInfo, IEnumerable<DataCommentMessage> comments) : base(
            LorvizoTags.TerminalData)
        {
            PatientInfo = patientInfo;
            // Patient info is optional when building the message. The reading constructor leaves it
            // null when nothing is stored under the Patient tag.
            if (patientInfo != null)
            {
                AddMessage(patientInfo);
            }

            ListElement listElement = new ListElement();
            // The comments sequence must not be null; the loop throws on a null sequence. An empty
            // sequence gives an empty list element.
            foreach (var comment in comments)
            {
                listElement.AddMessage(comment);
            }

            AddMessage(LorvizoTags.TerminalDataComments, listElement);
            // Comments are read back from the list element instead of copying the input, so the
            // property holds the same content that is sent.
            Comments = new List<DataCommentMessage>(listElement.Value.Select(DataCommentMessage.Convert).ToList());
        }

        private DataMessage(Message message) : base(message)
        {
            // Comments come back in the order they were added to the list element.
            PatientInfo = HasTag(LorvizoTags.Patient) ? PatientDocMessage.Convert(GetMessage(LorvizoTags.Patient)) : null;
            Comments =
                new List<DataCommentMessage>(
                    GetElement<ListElement>(LorvizoTags.TerminalDataComments).Value.Select(
                        DataCommentMessage.Convert).ToList());
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static DataMessage Convert(Message message)
        {
            // Only the TerminalData tag converts; any other tag gives null.
            if (message.Tag == LorvizoTags.TerminalData)
                return new DataMessage(message);
            else
                return null;
        }
    }
}
