/*
 * Wraps a message whose element is a DictionaryElement, so nested messages are stored and found by
 * MessageTag. Each accessor casts Element again on every call, and lookups throw
 * InvalidOperationException when the tag is absent or the element has the wrong type. EchoRequest
 * and EchoResult each build such a message with the token stored as a StringElement under
 * EchoToken. Their Convert methods rebuild one from a received Message and return null instead of
 * throwing.
 */
using System;
namespace Alsaren.IUS.Common.Transfer
{
    public class DictionaryMessage : Message
    {
        /// <summary>
        /// Starts with an empty DictionaryElement, so the message has no entries until AddMessage
        /// is called.
        /// </summary>
        public DictionaryMessage(MessageTag tag)
            : base(tag, new DictionaryElement())
        {
        }

        public DictionaryMessage(Message message)
            : base(message)
        {
        }

        public bool HasTag(MessageTag tag)
        {
            // The cast throws InvalidCastException if Element is not a DictionaryElement, and the
            // same holds in every accessor below.
            var element = (DictionaryElement)Element;
            return element.Value.ContainsKey(tag);
        }

        public void AddMessage(Message message)
        {
            var element = (DictionaryElement)Element;
            element.AddMessage(message);
        }

        public void AddMessage(MessageTag tag, IElement element)
        {
            var dicElement = (DictionaryElement)Element;
            dicElement.AddMessage(tag, element);
        }

        public Message GetMessage(MessageTag tag)
        {
            var element = (DictionaryElement)Element;
            // The key is checked first so that a missing tag gives a message naming the tag, not
            // the dictionary's own KeyNotFoundException.
            if (element.Value.ContainsKey(tag))
                return element.Value[tag];
            throw new InvalidOperationException(string.Format("Tag:{0} does not exist.", tag));
        }

        public T GetElement<T>(MessageTag tag) where T : IElement
        {
            var element = (DictionaryElement)Element;
            if (element.Value.ContainsKey(tag))
            {
                IElement elt = element.Value[tag].Element;
                // An element of another type throws rather than giving default(T), so callers
                // never get a silently empty value.
                if (elt is T)
                    return (T)elt;
                throw new InvalidOperationException(string.Format("ElementType:{0} should be {1}.", elt.GetType(), typeof(T)));
            }
            throw new InvalidOperationException(string.Format("Tag:{0} does not exist.", tag));
        }
    }

    internal class EchoRequest : DictionaryMessage
    {
        public string Token { get; }

        public EchoRequest(string token)
            : base(SystemTags.Echo)
        {
            Token = token;
            AddMessage(SystemTags.EchoToken, new StringElement(token));
        }

        private EchoRequest(Message message)
            : base(message)
        {
            // A missing EchoToken or a non-string element throws here, and Convert turns that into
            // null.
            Token = this.GetElement<StringElement>(SystemTags.EchoToken).Value;
        }

        /// <summary>
        /// Gives null for a message with any other tag or one whose token cannot be read; the catch
        /// swallows every exception from the constructor.
        /// </summary>
        public static EchoRequest Convert(Message message)
        {
            try
            {
                if (message.Tag != SystemTags.Echo)
                    return null;
                return new EchoRequest(message);
            }
            catch (Exception)
            {
            }
            return null;
        }
    }

    internal class EchoResult : DictionaryMessage
    {
        public string Token { get; }

        public EchoResult(string token)
            : base(SystemTags.EchoResult)
        {
            Token = token;
            AddMessage(SystemTags.EchoToken, new StringElement(token));
        }

        private EchoResult(Message message)
            : base(message)
        {
            Token = this.GetElement<StringElement>(SystemTags.EchoToken).Value;
        }

        /// <summary>
        /// Same contract as EchoRequest.Convert, but it accepts only the EchoResult tag.
        /// </summary>
        public static EchoResult Convert(Message message)
        {
            try
            {
                if (message.Tag != SystemTags.EchoResult)
                    return null;
                return new EchoResult(message);
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
