/*
 * Identifies a host by address and port, with an optional free-text description.
 */
using System;

namespace Alsaren.IUS.Common.Network.Channels
{
    public class HostInfo : IEquatable<HostInfo>
    {
        public string Address { get; }
        /// <summary>
        /// Description can be changed and plays no part in equality or hashing.
        /// </summary>
        public string Description { get; set; }

        public int Port { get; }

        public HostInfo(string address, int port, string description = "")
        {
            Address = address;
            Port = port;
            Description = description;
        }

        public override string ToString()
        {
            var d = string.IsNullOrEmpty(Description) ? string.Empty : $"({Description})";
            // Gives, for example, host:8080(primary), or host:8080 when Description is null or
            // empty.
            return $"{Address}:{Port}{d}";
        }

        public bool Equals(HostInfo other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Addresses compare ordinally and case-sensitively, and two instances with different
            // descriptions are still equal.
            return string.Equals(Address, other.Address) && Port == other.Port;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((HostInfo) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 spreads the address hash before the port is mixed in. A null
                // address hashes to just the port value.
                return ((Address?.GetHashCode() ?? 0) * 397) ^ Port;
            }
        }

        public static bool operator ==(HostInfo left, HostInfo right)
        {
            // The static object.Equals handles null on either side before it calls the overridden
            // Equals.
            return Equals(left, right);
        }

        public static bool operator !=(HostInfo left, HostInfo right)
        {
            return !Equals(left, right);
        }
    }
}
