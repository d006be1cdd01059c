/*
 * Defines the request for the server's current time. It carries only the GetServerTime tag and no
 * elements, and Convert returns null for any other tag.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Time
{
    /// <summary>
    ///     get the server time.
    /// </summary>
    internal class GetServerTimeRequest : DictionaryMessage
    {
        public GetServerTimeRequest()
            : base(TimeTags.GetServerTime)
        {
        }

        protected GetServerTimeRequest(Message message)
            : base(message)
        {
        }

        public static new GetServerTimeRequest Convert(Message message)
        {
            if (message.Tag != TimeTags.GetServerTime)
            {
                return null;
            }
            return new GetServerTimeRequest(message);
        }
    }
}
