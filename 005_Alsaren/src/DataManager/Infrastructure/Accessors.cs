namespace Alsaren.DataManager.Infrastructure
{
    /// <summary>
    /// Element access of ByteAccessor: the index counts byte elements from the wrapped address.
    /// </summary>
    public partial class ByteAccessor
    {
        public unsafe byte this[long index]
        {
            get { return _rawAddress[index]; }
            set { _rawAddress[index] = value; }
        }
    }

    /// <summary>
    /// Element access of FloatAccessor: the index counts float elements from the wrapped address.
    /// </summary>
    public partial class FloatAccessor
    {
        public unsafe float this[long index]
        {
            get { return _rawAddress[index]; }
            set { _rawAddress[index] = value; }
        }
    }

    /// <summary>
    /// Element access of IntAccessor: the index counts int elements from the wrapped address.
    /// </summary>
    public partial class IntAccessor
    {
        public unsafe int this[long index]
        {
            get { return _rawAddress[index]; }
            set { _rawAddress[index] = value; }
        }
    }

    /// <summary>
    /// Element access of ShortAccessor: the index counts short elements from the wrapped address.
    /// </summary>
    public partial class ShortAccessor
    {
        public unsafe short this[long index]
        {
            get { return _rawAddress[index]; }
            set { _rawAddress[index] = value; }
        }
    }

    /// <summary>
    /// Element access of UIntAccessor: the index counts uint elements from the wrapped address.
    /// </summary>
    public partial class UIntAccessor
    {
        public unsafe uint this[long index]
        {
            get { return _rawAddress[index]; }
            set { _rawAddress[index] = value; }
        }
    }

    /// <summary>
    /// Element access of UShortAccessor: the index counts ushort elements from the wrapped address.
    /// </summary>
    public partial class UShortAccessor
    {
        public unsafe ushort this[long index]
        {
            get { return _rawAddress[index]; }
            set { _rawAddress[index] = value; }
        }
    }
}
