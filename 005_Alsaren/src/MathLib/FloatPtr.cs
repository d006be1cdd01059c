/*
 * Wraps a native address as a typed view over float elements, holding both the untyped IntPtr and
 * a float pointer to the same location. Equality and hashing compare only the address. The indexer
 * reads and writes elements relative to it, and the arithmetic operators return new instances
 * moved by whole elements.
 */
namespace Alsaren.MathLib {
    public struct FloatPtr {
        #region Member
        readonly System.IntPtr _raw;
        unsafe float* _pStart;
        #endregion

        #region Ctor
        /// <summary>
        /// Both constructors fill both fields from one address, so the equality checks on the
        /// IntPtr and the element access through the pointer refer to the same memory.
        /// </summary>
        public unsafe FloatPtr(System.IntPtr ptr) {
            _raw = ptr;
            _pStart = (float*)ptr.ToPointer();
        }
        public unsafe FloatPtr(float* intPtr) {
            _pStart = intPtr;
            _raw = new System.IntPtr(_pStart);
        }
        #endregion

        #region Properties
        public unsafe float* Ptr {
            get { return _pStart; }
        }
        #endregion

        #region Method
        public bool Equals(FloatPtr other) {
            return this._raw == other._raw;
        }
        public override bool Equals(object obj) {
            if (obj == null)
                return false;
            return obj is FloatPtr && Equals((FloatPtr)obj);
        }
        public override int GetHashCode() {
            return _raw.GetHashCode();
        }
        #endregion

        #region Operator
        public static bool operator ==(FloatPtr left, FloatPtr right) {
            return left.Equals(right);
        }
        public static bool operator !=(FloatPtr left, FloatPtr right) {
            return !left.Equals(right);
        }
        /// <summary>
        /// Element access goes straight through the pointer with no bounds check, and index counts
        /// floats: index 2 reaches bytes 8 to 11 past the start.
        /// </summary>
        public unsafe float this[int index] {
            get { return _pStart[index]; }
            set { _pStart[index] = value; }
        }
        /// <summary>
        /// The offset counts elements, not bytes, with 4 bytes per float, so adding 3 moves the
        /// address by 12 and subtracting 3 moves it back by 12.
        /// </summary>
        public static FloatPtr operator +(FloatPtr left, int right) {
            return new FloatPtr(left._raw + right * 4);
        }
        public static FloatPtr operator -(FloatPtr left, int right) {
            return new FloatPtr(left._raw - right * 4);
        }
        public static implicit operator System.IntPtr(FloatPtr val) {
            return val._raw;
        }
        public static explicit operator VIntPtr(FloatPtr val) {
            return new VIntPtr(val._raw);
        }
        public static FloatPtr Zero = new FloatPtr(System.IntPtr.Zero);
        #endregion
    }
}
