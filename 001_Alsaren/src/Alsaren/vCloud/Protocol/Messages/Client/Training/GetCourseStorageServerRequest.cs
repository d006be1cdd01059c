/*
 * Represents a request with no payload beyond its GetCourseStorageServerRequest tag. The
 * parameterless constructor sets only the tag, and the private constructor wraps a received
 * message. Convert returns null unless the tag matches, so the tag alone identifies the request.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 获取课程录像存储服务器请求
    /// </summary>
    internal class GetCourseStorageServerRequest : DictionaryMessage
    {
        /// <summary>
        /// 构造
        /// </summary>
        public GetCourseStorageServerRequest() : base(TrainingTags.GetCourseStorageServerRequest)
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="message"></param>
        private GetCourseStorageServerRequest(Message message) : base(message)
        {
        }

        /// <summary>
        /// 报文转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static GetCourseStorageServerRequest Convert(Message message)
        {
            if (message.Tag != TrainingTags.GetCourseStorageServerRequest)
            {
                return null;
            }

            return new GetCourseStorageServerRequest(message);
        }
    }
}
