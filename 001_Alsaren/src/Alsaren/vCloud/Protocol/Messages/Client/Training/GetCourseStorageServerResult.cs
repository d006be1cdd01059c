/*
 * Carries a single storage server URL string in a message tagged GetCourseStorageServerResult. The
 * public constructor stores it and writes it under StorageServerUrl. The private constructor reads
 * that element back, and Convert reaches it only after checking the tag, returning null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 课程录像存储服务器结果
    /// </summary>
    internal class GetCourseStorageServerResult : DictionaryMessage
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="serverUrl"></param>
        public GetCourseStorageServerResult(string serverUrl) : base(TrainingTags.GetCourseStorageServerResult)
        {
            ServerUrl = serverUrl;
            AddMessage(TrainingTags.StorageServerUrl, new StringElement(ServerUrl));
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="message"></param>
        private GetCourseStorageServerResult(Message message) : base(message)
        {
            // The element is read with the StorageServerUrl tag, the same one the public
            // constructor writes, so the property round-trips as one string.
            ServerUrl = GetElement<StringElement>(TrainingTags.StorageServerUrl).Value;
        }

        /// <summary>
        /// 报文转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static GetCourseStorageServerResult Convert(Message message)
        {
            if (message.Tag != TrainingTags.GetCourseStorageServerResult)
            {
                return null;
            }

            return new GetCourseStorageServerResult(message);
        }

        /// <summary>
        /// 服务器URL
        /// </summary>
        public string ServerUrl { get; }
    }
}
