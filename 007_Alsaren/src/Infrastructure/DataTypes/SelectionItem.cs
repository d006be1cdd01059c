/*
 * A description and value pair for selection lists, with value equality over both strings. Integer
 * values are stored as invariant-culture strings, so 1234 becomes "1234" in any locale, and the
 * single-string constructor uses the same text for both fields.
 */
using System.Globalization;

namespace Alsaren.Infrastructure.DataTypes
{
    public class SelectionItem
    {
        public string Description { get; set; }

        public string Value { get; set; }

        public SelectionItem(string description, int value)
        {
            Description = description;
            Value = value.ToString(CultureInfo.InvariantCulture);
        }

        public SelectionItem(int value) : this(value.ToString(CultureInfo.InvariantCulture))
        {
        }

        public SelectionItem(string value)
        {
            Description = value;
            Value = value;
        }

        public SelectionItem()
        {
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", Description, Value);
        }

        protected bool Equals(SelectionItem other)
        {
            return string.Equals(Description, other.Description) && string.Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the two string hashes with a multiply and an XOR. A null field
                // contributes 0, in step with string.Equals treating two nulls as equal.
                return ((Description != null ? Description.GetHashCode() : 0)*397) ^
                       (Value != null ? Value.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact runtime type check, so an instance of a subclass never equals a plain
            // SelectionItem, even with identical fields.
            if (obj.GetType() != GetType()) return false;
            return Equals((SelectionItem) obj);
        }
    }
}
