/*
 * Names a feature by id and name, with value equality based on the name alone.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class Feature : LocalDbModelBase, IEquatable<Feature>
    {
        public Feature(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public Feature()
        {
        }

        public string Name { get; set; }

        /// <summary>
        /// Two features with the same Name are equal even if their Ids differ; a null Name equals
        /// only another null Name.
        /// </summary>
        public bool Equals(Feature other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a subclass instance never equals a plain
            // Feature.
            if (obj.GetType() != GetType()) return false;
            return Equals((Feature)obj);
        }

        public override int GetHashCode()
        {
            var hashCode = Name != null ? Name.GetHashCode() : 0;
            return hashCode;
        }

        /// <summary>
        /// Static object.Equals handles a null on either side before calling the virtual Equals, so
        /// two nulls compare equal.
        /// </summary>
        public static bool operator ==(Feature left, Feature right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Feature left, Feature right)
        {
            return !Equals(left, right);
        }

    }
}
