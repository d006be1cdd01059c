/*
 * Builds and reads the prefixed string content of outgoing and incoming chat messages. Each
 * subclass fixes a receive-format key and a send-format prefix from MessageContentKey and passes
 * both to the base constructor. AddKeyPrefix and AddSendTextPrefix then join one of them onto
 * Content. Static TryParse methods reverse this by stripping a known prefix and, for images,
 * splitting a preview|image pair, while the token helpers split storage/tokenId strings. Image
 * content changes over the object's life, from relative paths at construction to tokens after
 * SetImageToken, so what gets sent depends on when that call happens.
 */
using System;
using Alsaren.IUS.Common.Utilities;
using Alsaren.IUS.Common.Utilities.Executors;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Protocol.Messages.Client.Chat;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    /// <summary>
    /// 外部通讯消息参数
    /// </summary>
    public abstract class MessageBaseParameter : IMessageContentParameter
    {
        /// <summary>
        /// 消息内容Key
        /// </summary>
        public String Key { get; }

        /// <summary>
        /// 发送消息内容Key
        /// </summary>
        public String SendMessagePrefix { get; }


        /// <summary>
        /// 消息内容
        /// </summary>
        public String Content { get; protected set; }

        /// <summary>
        /// 聊天窗口Id
        /// </summary>
        public String ChatTableId { get; }

        /// <summary>
        /// 消息Id
        /// </summary>
        public String Id { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id"></param>
        /// <param name="chatTableId"></param>
        /// <param name="content"></param>
        /// <param name="key"></param>
        /// <param name="sendMessagePrefix"></param>
        protected MessageBaseParameter(String id, String chatTableId, String content, String key, String sendMessagePrefix)
        {
            Id = id;
            ChatTableId = chatTableId;
            // Content is the only member that can change after construction; the image subclass
            // replaces it.
            Content = content;
            Key = key;
            SendMessagePrefix = sendMessagePrefix;
        }

        /// <summary>
        /// 添加消息Key前缀
        /// </summary>
        /// <returns></returns>
        public String AddKeyPrefix()
        {
            // Receive-format string, e.g. Key TEXT: and Content hi give TEXT:hi;
            // MessageCenter.SendMessage sends this form.
            return $"{Key}{Content}";
        }

        public String AddSendTextPrefix()
        {
            // Send-format string, e.g. SENDTEXT:hi; a system parameter has an empty prefix, so
            // this returns its Content alone.
            return $"{SendMessagePrefix}{Content}";
        }

        /// <summary>
        /// Either prefix is accepted: TEXT:hi and SENDTEXT:hi both yield hi, the second through the
        /// later check because SENDTEXT: does not start with TEXT:. An empty key matches any text
        /// and returns it whole, result stays empty on a miss, and a null text throws.
        /// </summary>
        protected static Boolean Parse(String text, String key, String prefixKey, out String result)
        {
            result = String.Empty;
            if (text.StartsWith(key))
            {
                result = text.Substring(key.Length);
                return true;
            }

            if (text.StartsWith(prefixKey))
            {
                result = text.Substring(prefixKey.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 从Token中获取TokenId
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static String GetTokenIdFromToken(String token)
        {
            // token 包含两段 [存储路径]/[tokenId]
            var strs = token.Split('/');
            // Only a token with exactly one slash counts: server/abc gives abc, while abc or a/b/c
            // give an empty string.
            if (strs.Length == 2)
            {
                return strs[1];
            }
            return String.Empty;
        }

        /// <summary>
        /// 从Token获取存储服务器路径
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static String GetStorageServerPathFromToken(String token)
        {
            // token 包含两段 [存储路径]/[tokenId]
            var strs = token.Split('/');
            // Same split as GetTokenIdFromToken, but it returns the first part: server/abc gives
            // server.
            if (strs.Length == 2)
            {
                return strs[0];
            }
            return String.Empty;
        }
    }


    /// <summary>
    /// 文字消息内容
    /// </summary>
    public class TextMessageParameter : MessageBaseParameter
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id"></param>
        /// <param name="chatTableId"></param>
        /// <param name="content"></param>
        public TextMessageParameter(String id, String chatTableId, String content) : base(id, chatTableId, content, MessageContentKey.TextMessagePrefix, MessageContentKey.SendTextMessagePrefix)
        {
        }

        /// <summary>
        /// 尝试解析文本消息内容
        /// </summary>
        /// <param name="content"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static Boolean TryParseContent(String content, out String result)
        {
            return Parse(content, MessageContentKey.TextMessagePrefix, MessageContentKey.SendTextMessagePrefix, out result);
        }
    }

    /// <summary>
    /// 视频消息内容
    /// </summary>
    public class LiveMessageParameter : MessageBaseParameter
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id"></param>
        /// <param name="chatTableId"></param>
        /// <param name="content"></param>
        public LiveMessageParameter(String id, String chatTableId, String content) : base(id, chatTableId, content, MessageContentKey.LiveVideoMessagePrefix, MessageContentKey.SendLiveVideoMessagePrefix)
        {
        }

        /// <summary>
        /// 尝试解析视频消息内容
        /// </summary>
        /// <param name="content"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static Boolean TryParseContent(String content, out String result)
        {
            return Parse(content, MessageContentKey.LiveVideoMessagePrefix, MessageContentKey.SendLiveVideoMessagePrefix, out result);
        }
    }

    /// <summary>
    /// 检查记录消息内容
    /// </summary>
    public class ExamRecordMessageParameter : MessageBaseParameter
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id"></param>
        /// <param name="chatTableId"></param>
        /// <param name="examRecordId"></param>
        /// <param name="patientName"></param>
        /// <param name="organizationName"></param>
        /// <param name="terminalName"></param>
        public ExamRecordMessageParameter(String id, String chatTableId, String examRecordId, String patientName, String organizationName, String terminalName)
            : base(id
                , chatTableId
                , $"{examRecordId};{patientName};{organizationName};{terminalName}"
                , MessageContentKey.ExamRecordMessagePrefix
                , MessageContentKey.SendExamRecordMessagePrefix)
        {
        }

        /// <summary>
        /// 尝试解析检查记录消息内容
        /// </summary>
        /// <param name="content"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static Boolean TryParseContent(String content, out String result)
        {
            // The four fields come back still joined by semicolons, e.g. RECORD:r1;p;o;t gives
            // r1;p;o;t. A field that itself contains a semicolon shifts every later field.
            return Parse(content, MessageContentKey.ExamRecordMessagePrefix, MessageContentKey.SendExamRecordMessagePrefix, out result);
        }
    }

    /// <summary>
    /// 系统消息参数
    /// </summary>
    public class SystemMessageParameter : MessageBaseParameter
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id"></param>
        /// <param name="chatTableId"></param>
        /// <param name="content"></param>
        public SystemMessageParameter(String id, String chatTableId, String content) : base(id, chatTableId, content, MessageContentKey.SystemMessagePrefix, String.Empty)
        {
        }

        /// <summary>
        /// 尝试解析系统消息内容
        /// </summary>
        /// <param name="content"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static Boolean TryParseContent(String content, out String result)
        {
            // Only the SYSTEM: prefix is recognised here, with no send form, and the body is
            // rebuilt rather than returned raw.
            result = String.Empty;
            if (content.StartsWith(MessageContentKey.SystemMessagePrefix))
            {
                result = content.Substring(MessageContentKey.SystemMessagePrefix.Length);
                // result 包含 [{TEXT:字符串};{LOCALEKEY:key};{TEXT:字符串}]
                //  获得TEXT， 获得Key 翻译KEY
                var strs = result.Split(';');
                var parsed = string.Empty;

                // Segments are read in order. TEXT: parts are appended as they are, LOCALEKEY:
                // parts are translated and appended after a space, and any other part is dropped.
                // For example, SYSTEM:TEXT:A;LOCALEKEY:k;TEXT:B gives A, then a space and the
                // translation of k, then B.
                foreach (var str in strs)
                {
                    if (str.StartsWith(MessageContentKey.TextMessagePrefix))
                    {
                        parsed = parsed + str.Substring(MessageContentKey.TextMessagePrefix.Length);
                    }
                    if (str.StartsWith(MessageContentKey.LocaleKeyPrefix))
                    {
                        parsed = parsed + " " + TranslateHelper.Translate(str.Substring(MessageContentKey.LocaleKeyPrefix.Length));
                    }
                }
                result = parsed;
                // Returns true once the system prefix has matched, even if no segment was
                // recognised and the result is empty.
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 图片消息参数
    /// </summary>
    public class ImageMessageParameter : MessageBaseParameter
    {
        /// <summary>
        /// Relative paths given at construction form the initial Content and stay unchanged after
        /// SetImageToken.
        /// </summary>
        public String RelativePreviewImagePath { get; }

        public String RelativeImagePath { get; }

        /// <summary>
        /// Absolute paths are kept only on the object and never go into Content.
        /// </summary>
        public String AbsolutePreviewImage { get; }

        public String AbsoluteImagePath { get; }

        /// <summary>
        /// Both tokens stay null until SetImageToken runs.
        /// </summary>
        public String PreviewImageToken { get; private set; }

        public String ImageToken { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id"></param>
        /// <param name="chatTableId"></param>
        /// <param name="relativePreviewImagePath"></param>
        /// <param name="relativeImagePath"></param>
        /// <param name="absolutePreviewImage"></param>
        /// <param name="absoluteImagePath"></param>
        public ImageMessageParameter(
            String id,
            String chatTableId,
            String relativePreviewImagePath,
            String relativeImagePath,
            String absolutePreviewImage,
            String absoluteImagePath
            ) : base(id
                , chatTableId
                , $"{relativePreviewImagePath}|{relativeImagePath}"
                , MessageContentKey.ImageMessagePrefix
                , MessageContentKey.SendImageMessagePrefix)
        {
            RelativePreviewImagePath = relativePreviewImagePath;
            RelativeImagePath = relativeImagePath;
            AbsolutePreviewImage = absolutePreviewImage;
            AbsoluteImagePath = absoluteImagePath;
        }

        /// <summary>
        /// 设置图片路径
        /// </summary>
        /// <param name="previewImageToken"></param>
        /// <param name="imageToken"></param>
        public void SetImageToken(String previewImageToken, String imageToken)
        {
            PreviewImageToken = previewImageToken;
            ImageToken = imageToken;

            // This overwrites the path-based content, so AddKeyPrefix afterwards yields
            // IMAGE:previewToken|imageToken; before the call it carries the relative paths
            // instead.
            Content = $"{PreviewImageToken}|{ImageToken}";
        }

        /// <summary>
        /// 解析发送消息的Content
        /// </summary>
        /// <param name="messageContent"></param>
        /// <param name="imagePath"></param>
        /// <param name="previewImagePath"></param>
        /// <returns></returns>
        public static Boolean TryParseSendContent(String messageContent, out String imagePath, out String previewImagePath)
        {
            imagePath = String.Empty;
            previewImagePath = String.Empty;
            // Reads the send form, e.g. SENDIMAGE:p.jpg|i.jpg sets previewImagePath to p.jpg and
            // imagePath to i.jpg.
            if (Parse(ref imagePath, ref previewImagePath, MessageContentKey.SendImageMessagePrefix, messageContent))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 解析本机发送消息的Content
        /// </summary>
        /// <param name="messageContent"></param>
        /// <param name="imageToken"></param>
        /// <param name="previewImageToken"></param>
        /// <returns></returns>
        public static Boolean TryParseSelfSendContent(String messageContent, out String imageToken, out String previewImageToken)
        {
            imageToken = String.Empty;
            previewImageToken = String.Empty;
            // Same pair parsing as the send form, but under the SENDSELFIMAGE: prefix.
            if (Parse(ref imageToken, ref previewImageToken, MessageContentKey.SendSelfImageMessagePrefix, messageContent))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The refs leave both outputs at the caller's empty defaults on failure. The part before
        /// the bar is the preview and the part after it is the image; no bar, or more than one as
        /// in a|b|c, returns false.
        /// </summary>
        private static Boolean Parse(ref String imagePath, ref String previewImagePath, String key, String content)
        {
            if (content.StartsWith(key))
            {
                String path = content.Substring(key.Length);
                String[] splitArray = path.Split('|');
                if (splitArray.Length == 2)
                {
                    previewImagePath = splitArray[0];
                    imagePath = splitArray[1];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 尝试解析图片消息内容
        /// </summary>
        /// <param name="messageContent"></param>
        /// <param name="imageToken"></param>
        /// <param name="previewImageToken"></param>
        /// <returns></returns>
        public static Boolean TryParseReceiveContent(String messageContent, out String imageToken, out String previewImageToken)
        {
            imageToken = String.Empty;
            previewImageToken = String.Empty;
            // The receive form uses the IMAGE: key that AddKeyPrefix writes, so tokens set by
            // SetImageToken come back in the same preview|image order.
            if (Parse(ref imageToken, ref previewImageToken, MessageContentKey.ImageMessagePrefix, messageContent))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获得接收的图片的本地路径
        /// </summary>
        /// <param name="chatTableId"></param>
        /// <param name="imageToken"></param>
        /// <returns></returns>
        public static String GetReceivedImagePath(String chatTableId, String imageToken)
        {
            var id = GetTokenIdFromToken(imageToken);
            // A token without exactly one slash gives an empty id, and the method then returns an
            // empty string instead of a path; e.g. server/abc looks up id abc within the given
            // table.
            if (!string.IsNullOrWhiteSpace(id))
            {
                return ChatStorage.GetDownloadedDataPath(chatTableId, id, DownloadDataType.Image);
            }
            return String.Empty;
        }
    }
}
