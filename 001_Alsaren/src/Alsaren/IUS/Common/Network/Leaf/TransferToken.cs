/*
 * Identifies a request and its reply by a string id, with value equality on that id. The == and !=
 * operators go through object.Equals, so two null tokens are equal and a null and a non-null token
 * are not. Otherwise the comparison lands in Equals(TransferToken), which compares the ids.
 */
using System;

namespace Alsaren.IUS.Common.Network.Leaf
{
    public class TransferToken : IEquatable<TransferToken>
    {
        public string Id { get; }

        internal TransferToken(string id)
        {
            Id = id;
        }

        public bool Equals(TransferToken other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An instance of a derived type never equals a plain TransferToken here, even with the
            // same id.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((TransferToken)obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public static bool operator ==(TransferToken left, TransferToken right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TransferToken left, TransferToken right)
        {
            return !Equals(left, right);
        }
    }
}
