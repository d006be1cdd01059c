/*
 * Describes a sort order as a field and a direction, with value semantics. The constructor rejects
 * a null field. Equals, ==, != and GetHashCode all use just the field and the direction.
 * DefaultSort is LastDate, descending.
 */
namespace Alsaren.Models.Base.ImageStorage
{
    public struct SortRule
    {
        private readonly BaseState _sortField;

        private readonly bool _isAscending;

        public static SortRule DefaultSort
        {
            // A new value is built on each read; the ascending flag false means newest dates come
            // first.
            get { return new SortRule(SortableFields.LastDate, false); }
        }

        public BaseState SortField
        {
            get { return _sortField; }
        }

        public bool IsAscending
        {
            get { return _isAscending; }
        }

        public SortRule(BaseState field, bool ascending)
        {
            if (field == (BaseState)null) throw new System.ArgumentNullException("field");
            _sortField = field;
            _isAscending = ascending;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is SortRule))
            {
                return false;
            }
            SortRule rule = (SortRule)obj;
            // Resolves to the static two-argument Equals below, because that overload fits
            // SortRule arguments more specifically than object.Equals.
            return Equals(this, rule);
        }

        public static bool Equals(SortRule criterion1, SortRule criterion2)
        {
            // Fields are compared with ==, so two rules match when their fields compare equal and
            // the directions are the same.
            return criterion1.SortField == criterion2.SortField && criterion1.IsAscending == criterion2.IsAscending;
        }

        public override int GetHashCode()
        {
            // XOR of both hashes, so rules that are equal under Equals produce the same hash.
            return SortField.GetHashCode() ^ IsAscending.GetHashCode();
        }


        public static bool operator ==(SortRule criterion1, SortRule criterion2)
        {
            return criterion1.SortField == criterion2.SortField && criterion1.IsAscending == criterion2.IsAscending;
        }

        public static bool operator !=(SortRule criterion1, SortRule criterion2)
        {
            return !(criterion1 == criterion2);
        }
    }
}
