/*
 * Value type pairing a probe id with a physical id. Equality, hashing and both operators compare
 * the two numbers, and the text form shows the physical id only when it differs from the id.
 */
namespace Alsaren.Acq
{
    public struct PhysicalProbeId
    {
        private int _physicalId;

        /// <summary>
        /// Sentinel with both numbers set to -1, so it equals any PhysicalProbeId built from -1
        /// alone.
        /// </summary>
        public static PhysicalProbeId Empty = new PhysicalProbeId(-1);

        public PhysicalProbeId(int id)
            : this()
        {
            this.Id = id;
            this._physicalId = id;
        }

        public PhysicalProbeId(int id, int physicalId)
            : this()
        {
            this.Id = id;
            this._physicalId = physicalId;
        }

        public int Id { get; private set; }

        public int PhysicalId
        {
            get { return _physicalId; }
        }

        public bool Equals(PhysicalProbeId other)
        {
            return _physicalId == other._physicalId && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            return obj is PhysicalProbeId other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply wrap instead of throwing. For example, physical 2
                // and id 5 give 794 ^ 5 = 799.
                return (_physicalId * 397) ^ Id;
            }
        }

        public static bool operator ==(PhysicalProbeId left, PhysicalProbeId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(PhysicalProbeId left, PhysicalProbeId right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            if (_physicalId == Id)
            {
                return Id.ToString();
            }

            // Mismatched numbers print as id<physical>, for example 5<7>.
            return string.Format("{0}<{1}>", Id, _physicalId);
        }
    }
}
