namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Identifies one send or download at the transfer layer; two ids are equal when their values
    /// are.
    /// </summary>
    public class TransferId
    {
        public TransferId(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override bool Equals(object obj)
        {
            return obj is TransferId other && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return Value;
        }

        public static bool operator ==(TransferId left, TransferId right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TransferId left, TransferId right)
        {
            return !Equals(left, right);
        }
    }
}
