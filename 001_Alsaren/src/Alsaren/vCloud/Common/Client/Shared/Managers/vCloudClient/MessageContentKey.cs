namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    /// <summary>
    /// 指定(前缀加后缀)的消息内容标识
    /// </summary>
    internal class MessageContentKey
    {
        /// <summary>
        /// 系统消息前缀
        /// </summary>
        public const string SystemMessagePrefix = "SYSTEM:";

        /// <summary>
        /// 本地Key前缀
        /// </summary>
        public const string LocaleKeyPrefix = "LOCALEKEY:";

        /// <summary>
        /// 文本消息内容前缀
        /// </summary>
        public const string TextMessagePrefix = "TEXT:";

        /// <summary>
        /// 语音消息内容前缀
        /// </summary>
        public const string AudioMessagePrefix = "AUDIO:";

        /// <summary>
        /// 图片消息内容前缀
        /// </summary>
        public const string ImageMessagePrefix = "IMAGE:";

        /// <summary>
        /// 视频消息内容前缀
        /// </summary>
        public const string LiveVideoMessagePrefix = "LIVEVIDEO:";

        /// <summary>
        /// 检查记录消息内容前缀
        /// </summary>
        public const string ExamRecordMessagePrefix = "RECORD:";

        /// <summary>
        /// 文本消息内容前缀
        /// </summary>
        public const string SendTextMessagePrefix = "SENDTEXT:";

        /// <summary>
        /// 图片消息内容前缀
        /// </summary>
        public const string SendImageMessagePrefix = "SENDIMAGE:";

        /// <summary>
        /// 语音消息内容前缀
        /// </summary>
        public const string SendAudioMessagePrefix = "SENDAUDIO:";

        /// <summary>
        /// 视频消息内容前缀
        /// </summary>
        public const string SendLiveVideoMessagePrefix = "SENDLIVEVIDEO:";

        /// <summary>
        /// 检查记录消息内容前缀
        /// </summary>
        public const string SendExamRecordMessagePrefix = "SENDRECORD:";

        /// <summary>
        /// 本机图片消息内容前缀
        /// </summary>
        public const string SendSelfImageMessagePrefix = "SENDSELFIMAGE:";

        /// <summary>
        /// 本机语音消息内容前缀
        /// </summary>
        public const string SendSelfAudioMessagePrefix = "SENDSELFAUDIO:";
    }
}
