/*
 * Wraps a native address as a typed view over double elements, holding both the untyped IntPtr and
 * a double pointer to the same location. Equality and hashing compare only the address. The
 * indexer reads and writes elements relative to it, and the arithmetic operators return new
 * instances moved by whole elements.
 */
namespace Alsaren.MathLib {
    public struct DoublePtr {
        #region Member
        readonly System.IntPtr _raw;
        unsafe double* _pStart;
        #endregion

        #region Ctor
        /// <summary>
        /// Both constructors fill both fields from one address, so the equality checks on the
        /// IntPtr and the element access through the pointer refer to the same memory.
        /// </summary>
        public unsafe DoublePtr(System.IntPtr ptr) {
            _raw = ptr;
            _pStart = (double*)ptr.ToPointer();
        }
        public unsafe DoublePtr(double* intPtr) {
            _pStart = intPtr;
            _raw = new System.IntPtr(_pStart);
        }
        #endregion

        #region Properties
        public unsafe double* Ptr {
            get { return _pStart; }
        }
        #endregion

        #region Method
        public bool Equals(DoublePtr other) {
            return this._raw == other._raw;
        }
        public override bool Equals(object obj) {
            if (obj == null)
                return false;
            return obj is DoublePtr && Equals((DoublePtr)obj);
        }
        public override int GetHashCode() {
            return _raw.GetHashCode();
        }
        #endregion

        #region Operator
        public static bool operator ==(DoublePtr left, DoublePtr right) {
            return left.Equals(right);
        }
        public static bool operator !=(DoublePtr left, DoublePtr right) {
            return !left.Equals(right);
        }
        /// <summary>
        /// Element access goes straight through the pointer with no bounds check, and index counts
        /// doubles: index 2 reaches bytes 16 to 23 past the start.
        /// </summary>
        public unsafe double this[int index] {
            get { return _pStart[index]; }
            set { _pStart[index] = value; }
        }
        /// <summary>
        /// The offset counts elements, not bytes, with 8 bytes per double, so adding 3 moves the
        /// address by 24 and subtracting 3 moves it back by 24.
        /// </summary>
        public static DoublePtr operator +(DoublePtr left, int right) {
            return new DoublePtr(left._raw + right * 8);
        }
        public static DoublePtr operator -(DoublePtr left, int right) {
            return new DoublePtr(left._raw - right * 8);
        }
        public static implicit operator System.IntPtr(DoublePtr val) {
            return val._raw;
        }
        public static explicit operator VIntPtr(DoublePtr val) {
            return new VIntPtr(val._raw);
        }
        public static DoublePtr Zero = new DoublePtr(System.IntPtr.Zero);
        #endregion
    }
}
