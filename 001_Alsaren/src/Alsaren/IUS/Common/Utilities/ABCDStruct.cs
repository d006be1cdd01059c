namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// ABCD structure
    /// </summary>
    internal struct ABCDStruct
    {
        /// <summary>
        /// A
        /// </summary>
        public uint A;

        /// <summary>
        /// B
        /// </summary>
        public uint B;

        /// <summary>
        /// C
        /// </summary>
        public uint C;

        /// <summary>
        /// D
        /// </summary>
        public uint D;
    }
}
