/*
 * Turns received chat notifications into chat message objects, choosing a parser by the prefix of
 * the content string. None of the six prefixes in the table begins with another, so at most one
 * entry matches and dictionary order never decides. Content that matches none makes both public
 * methods throw ArgumentException. Each parser has one path for messages from others, which keeps
 * the content as received, and one for the user's own messages. The own-message path rewrites the
 * prefix to a SEND form and sets the last constructor flag to true, except for system messages.
 * All times are converted with ToLocalTime.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using Alsaren.vCloud.Protocol.Messages.Client.Chat;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    /// <summary>
    /// Holds only the fixed prefix table, so one instance serves both directions.
    /// </summary>
    internal class ChatMessageParser
    {
        /// <summary>
        /// Keys include the trailing colon, so content starting "TEXT" without a colon matches
        /// nothing.
        /// </summary>
        private readonly Dictionary<string, MessageParserBase> _messageParsers;

        public ChatMessageParser()
        {
            _messageParsers = new Dictionary<string, MessageParserBase>
            {
                { "TEXT:", new TextMessageParser() },
                { "AUDIO:", new AudioMessageParser() },
                { "IMAGE:", new ImageMessageParser() },
                { "LIVEVIDEO:", new LiveVideoMessageParser() },
                { "RECORD:", new ExamRecordMessageParser() },
                { "SYSTEM:", new SystemMessageParser() }
            };
        }

        /// <summary>
        /// Picks the parser whose key the content starts with and delegates to its path for
        /// messages from others.
        /// </summary>
        public IChatMessage ParseOtherMessage(ReceiveMessageNotification receiveMessageNotification)
        {
            var msgContent = receiveMessageNotification.Content;
            // With no match, FirstOrDefault returns the default pair, whose Value is null; the
            // check below relies on that.
            var pair = _messageParsers.FirstOrDefault(m => msgContent.StartsWith(m.Key));
            var parser = pair.Value;

            if (parser == null)
            {
                throw new ArgumentException("Can't find correct message parser.");
            }
            return parser.ParseOtherChatMessage(receiveMessageNotification);
        }

        /// <summary>
        /// Same lookup as ParseOtherMessage; only the parser method that is called differs.
        /// </summary>
        public IChatMessage ParsesSelfMessage(ReceiveMessageNotification receiveMessageNotification)
        {
            var msgContent = receiveMessageNotification.Content;
            var pair = _messageParsers.FirstOrDefault(m => msgContent.StartsWith(m.Key));
            var parser = pair.Value;

            if (parser == null)
            {
                throw new ArgumentException("Can't find correct message parser.");
            }
            return parser.ParseSelfChatMessage(receiveMessageNotification);
        }

        /// <summary>
        /// Each subclass strips its own prefix and builds the message; its two methods differ in
        /// the content stored and the flag passed.
        /// </summary>
        private abstract class MessageParserBase
        {
            public abstract IChatMessage ParseOtherChatMessage(ReceiveMessageNotification notification);

            public abstract IChatMessage ParseSelfChatMessage(ReceiveMessageNotification notification);
        }

        private class TextMessageParser : MessageParserBase
        {
            public override IChatMessage ParseOtherChatMessage(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                var content = notification.Content;
                var time = notification.Time.ToLocalTime();

                // Substring cannot run out of range, because this parser is chosen only for
                // content starting with "TEXT:". For example, "TEXT:hello" gives text "hello",
                // while content keeps the prefix.
                var text = content.Substring("TEXT:".Length);

                return new TextMessage(id, tableId, senderId, content, text, time, false);
            }

            public override IChatMessage ParseSelfChatMessage(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                // Only the "TEXT:" prefix (the parser was chosen by it) becomes "SENDTEXT:"; the body stays as sent.
                var content = "SEND" + notification.Content;
                var time = notification.Time.ToLocalTime();

                // Example: "TEXT:hi" becomes content "SENDTEXT:hi", and the text is "hi".
                var text = content.Substring("SENDTEXT:".Length);

                return new TextMessage(id, tableId, senderId, content, text, time, true);
            }
        }

        private class AudioMessageParser : MessageParserBase
        {
            public override IChatMessage ParseOtherChatMessage(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                var content = notification.Content;
                var time = notification.Time.ToLocalTime();

                var dataString = content.Substring("AUDIO:".Length);
                // The body must hold exactly one '|'. "AUDIO:a|b" yields "a" and "b", while
                // "AUDIO:a" or "AUDIO:a|b|c" throws InvalidDataException quoting the content.
                var dataArray = dataString.Split('|');
                if (dataArray.Length != 2)
                {
                    throw new InvalidDataException(string.Format("Wrong AudioMessage format:'{0}'", content));
                }

                return new AudioMessage(id, tableId, senderId, content, dataArray[0], dataArray[1], time, false);
            }

            public override IChatMessage ParseSelfChatMessage(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                // Replace rewrites every occurrence of "AUDIO:" in the content, including any
                // inside the body, and the split below works on the rewritten text.
                var content = notification.Content.Replace("AUDIO:", "SENDSELFAUDIO:");
                var time = notification.Time.ToLocalTime();

                // Example: "AUDIO:a|b" becomes "SENDSELFAUDIO:a|b", leaving "a|b" to split.
                var dataString = content.Substring("SENDSELFAUDIO:".Length);
                var dataArray = dataString.Split('|');
                if (dataArray.Length != 2)
                {
                    throw new InvalidDataException(string.Format("Wrong AudioMessage format:'{0}'", content));
                }

                return new AudioMessage(id, tableId, senderId, content, dataArray[0], dataArray[1], time, true);
            }
        }

        /// <summary>
        /// Same two-part '|' format and checks as audio, producing an ImageMessage; the own-message
        /// prefix is "SENDSELFIMAGE:".
        /// </summary>
        private class ImageMessageParser : MessageParserBase
        {
            public override IChatMessage ParseOtherChatMessage(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                var content = notification.Content;
                var time = notification.Time.ToLocalTime();

                var dataString = content.Substring("IMAGE:".Length);
                var dataArray = dataString.Split('|');
                if (dataArray.Length != 2)
                {
                    throw new InvalidDataException(string.Format("Wrong ImageMessage formst:'{0}'", content));
                }

                return new ImageMessage(id, tableId, senderId, content, dataArray[0], dataArray[1], time, false);
            }

            public override IChatMessage ParseSelfChatMessage(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                var content = notification.Content.Replace("IMAGE:", "SENDSELFIMAGE:");
                var time = notification.Time.ToLocalTime();

                var dataString = content.Substring("SENDSELFIMAGE:".Length);
                var dataArray = dataString.Split('|');
                if (dataArray.Length != 2)
                {
                    throw new InvalidDataException(string.Format("Wrong ImageMessage formst:'{0}'", content));
                }

                return new ImageMessage(id, tableId, senderId, content, dataArray[0], dataArray[1], time, true);
            }
        }

        /// <summary>
        /// Live-video notifications come out as plain TextMessage objects holding the text after
        /// "LIVEVIDEO:".
        /// </summary>
        private class LiveVideoMessageParser : MessageParserBase
        {
            public override IChatMessage ParseOtherChatMessage(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                var content = notification.Content;
                var time = notification.Time.ToLocalTime();

                var text = content.Substring("LIVEVIDEO:".Length);

                return new TextMessage(id, tableId, senderId, content, text, time, false);
            }

            public override IChatMessage ParseSelfChatMessage(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                // Own content takes the "SENDLIVEVIDEO:" prefix; the extracted text is the same as
                // on the other path.
                var content = notification.Content.Replace("LIVEVIDEO:", "SENDLIVEVIDEO:");
                var time = notification.Time.ToLocalTime();

                var text = content.Substring("SENDLIVEVIDEO:".Length);

                return new TextMessage(id, tableId, senderId, content, text, time, true);
            }
        }

        /// <summary>
        /// Record notifications also come out as TextMessage, told apart from text only by the
        /// stored content prefix.
        /// </summary>
        private class ExamRecordMessageParser : MessageParserBase
        {
            public override IChatMessage ParseOtherChatMessage(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                var time = notification.Time.ToLocalTime();
                var content = notification.Content;
                var text = content.Substring("RECORD:".Length);

                return new TextMessage(id, tableId, senderId, content, text, time, false);
            }

            public override IChatMessage ParseSelfChatMessage(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                // Example: "RECORD:x" becomes content "SENDRECORD:x", and the text is "x".
                var content = notification.Content.Replace("RECORD:", "SENDRECORD:");
                var time = notification.Time.ToLocalTime();
                var text = content.Substring("SENDRECORD:".Length);

                return new TextMessage(id, tableId, senderId, content, text, time, true);
            }
        }

        /// <summary>
        /// Both directions share Parse, so a system message on the user's own path keeps its
        /// "SYSTEM:" content and gets false as the flag, like any other.
        /// </summary>
        private class SystemMessageParser : MessageParserBase
        {
            public override IChatMessage ParseOtherChatMessage(ReceiveMessageNotification notification)
            {
                return Parse(notification);
            }

            private static IChatMessage Parse(ReceiveMessageNotification notification)
            {
                var id = notification.Id;
                var tableId = notification.TableId;
                var senderId = notification.SenderId;
                var content = notification.Content;
                var time = notification.Time.ToLocalTime();
                // Text is everything after "SYSTEM:", so content of just "SYSTEM:" gives an empty
                // string.
                var text = content.Substring("SYSTEM:".Length);

                return new SytemMessage(id, tableId, senderId, content, text, time, false);
            }

            public override IChatMessage ParseSelfChatMessage(ReceiveMessageNotification notification)
            {
                return Parse(notification);
            }
        }
    }
}
