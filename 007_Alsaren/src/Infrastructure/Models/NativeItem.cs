/*
 * Value-style item identified by ItemId plus two flags, with equality and hashing that compare all
 * three. ItemId is required and fixed after construction, as is IsParameter, while IsSupport stays
 * settable.
 */
using System;

namespace Alsaren.Infrastructure.Models
{
    public class NativeItem
    {
        public bool IsParameter { get; private set; }

        public bool IsSupport { get; set; }

        public string ItemId { get; private set; }

        /// <summary>
        /// A null itemId throws ArgumentNullException; with the defaults both flags are false.
        /// </summary>
        public NativeItem(string itemId, bool isParameter = false, bool isSupported = false)
        {
            if (itemId == null) throw new ArgumentNullException("itemId");
            ItemId = itemId;
            IsParameter = isParameter;
            IsSupport = isSupported;
        }

        /// <summary>
        /// Compares field by field; ItemId is compared by string value through object.Equals.
        /// </summary>
        public bool Equals(NativeItem other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.ItemId, ItemId) && other.IsParameter.Equals(IsParameter) && other.IsSupport.Equals(IsSupport);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type check, so an instance of a derived type never equals a NativeItem here.
            if (obj.GetType() != typeof(NativeItem)) return false;
            return Equals((NativeItem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the three fields with multiply-by-397 and XOR inside unchecked so overflow
                // wraps instead of throwing. Because IsSupport is settable and part of the hash,
                // changing it while the item is a dictionary key or set member changes its hash.
                var result = (ItemId != null ? ItemId.GetHashCode() : 0);
                result = (result * 397) ^ IsParameter.GetHashCode();
                result = (result * 397) ^ IsSupport.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// Goes through static object.Equals, which handles null on either side before calling the
        /// overridden Equals.
        /// </summary>
        public static bool operator ==(NativeItem left, NativeItem right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(NativeItem left, NativeItem right)
        {
            return !Equals(left, right);
        }
    }
}
