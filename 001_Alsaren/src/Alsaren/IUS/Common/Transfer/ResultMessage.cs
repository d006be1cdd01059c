/*
 * Represents a result as a dictionary message under the Result tag, whose ResultCode entry holds
 * an integer code, with 0 reserved as Ok. Convert rebuilds a result from a generic message and
 * yields null instead of throwing when the tag differs or the code cannot be read. Two results are
 * equal whenever their codes match.
 */
using System;

namespace Alsaren.IUS.Common.Transfer
{
    internal class ResultCodes
    {
        public const int Ok = 0;
    }

    public class ResultMessage : DictionaryMessage, IEquatable<ResultMessage>
    {
        public int ResultCode { get; }

        public ResultMessage(int code) : base(SystemTags.Result)
        {
            ResultCode = code;
            AddMessage(SystemTags.ResultCode, new IntegerElement(ResultCode));
        }

        protected ResultMessage(Message message) : base(message)
        {
            // Unlike the public constructor, this one takes the code from the message's ResultCode
            // entry.
            var element = this.GetElement<IntegerElement>(SystemTags.ResultCode);
            ResultCode = element.Value;
        }

        public static ResultMessage Convert(Message message)
        {
            try
            {
                // Any exception thrown while rebuilding is swallowed, so callers see null both for
                // a foreign tag and for unreadable content.
                if (message.Tag != SystemTags.Result) return null;
                return new ResultMessage(message);
            }
            catch (Exception)
            {
                
            }
            return null;
        }

        public bool Equals(ResultMessage other)
        {
            if (ReferenceEquals(other, null)) return false;
            return ResultCode == other.ResultCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj is ResultMessage == false) return false;
            return Equals((ResultMessage)obj);
        }

        public override int GetHashCode()
        {
            // The hash is the code itself, consistent with equality by code.
            return ResultCode;
        }

        public static bool operator ==(ResultMessage left, ResultMessage right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ResultMessage left, ResultMessage right)
        {
            return !Equals(left, right);
        }
    }
}
