/*
 * Identifies a message field by a numeric Id, a TransferType that fixes the element kind, and a
 * free-text Description. A static registry holds the tags the message reader can resolve by Id.
 * Equality and hashing use only Id and TransferType, so Description never affects matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.IO;

namespace Alsaren.IUS.Common.Transfer
{
    public class MessageTag : IEquatable<MessageTag>
    {
        /// <summary>
        /// Static list filled by RegisterTag and searched linearly by GetRegisteredTag.
        /// </summary>
        private static readonly List<MessageTag> RegisterdTags = new List<MessageTag>();


        public int Id { get;}

        public string Description { get; }

        public TransferType TransferType { get; }

        private MessageTag() { }

        public MessageTag(int id,string description, TransferType type) : this()
        {
            TransferType = type;
            Description = description;
            Id = id;
        }

        public static MessageTag GetRegisteredTag(int tagId)
        {
            // Returns the first tag with that Id, or null when none is registered.
            var result = RegisterdTags.FirstOrDefault(x => x.Id == tagId);
            return result;
        }

        public static void RegisterTag(MessageTag tag)
        {
            // Contains compares Id and TransferType, so an equal tag is skipped. A tag with the
            // same Id and a different type is still added, but the earlier entry shadows it in
            // lookups.
            if(RegisterdTags.Contains(tag) == false)
                RegisterdTags.Add(tag);
        }

        public IBuffer GetBuffer()
        {
            var buffer = new CompositBuffer();
            buffer.Add(new ByteBuffer(BitConverter.GetBytes(Id)));
            buffer.Add(new ByteBuffer(BitConverter.GetBytes((int)TransferType)));
            return buffer;
        }
        
        public bool Equals(MessageTag other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Id == other.Id && TransferType == other.TransferType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact runtime type match is required here. Because == goes through this override,
            // a SystemTag and a plain MessageTag with the same Id and type compare unequal.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((MessageTag)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: Id 2 with type code 1 hashes to 794 ^ 1 = 795.
                return (Id * 397) ^ (int)TransferType;
            }
        }

        public static bool operator ==(MessageTag left, MessageTag right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MessageTag left, MessageTag right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return string.Format("[{0}]{1}", TransferType, Description);
        }
    }
}
