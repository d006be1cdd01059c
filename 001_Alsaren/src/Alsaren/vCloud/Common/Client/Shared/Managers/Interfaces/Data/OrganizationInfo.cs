/*
 * Describes an organization and its location, offering a display name and value equality over its
 * descriptive text rather than its Id.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class OrganizationInfo : LocalDbModelBase, IEquatable<OrganizationInfo>
    {
        public OrganizationInfo()
        {
        }

        /// <summary>
        /// organizationId becomes the inherited Id; each other argument goes to the like-named
        /// property, whatever its position in the parameter list.
        /// </summary>
        public OrganizationInfo(string organizationId, string description, string countryName, string provinceName,
            string organizationName, string cityName)
        {
            OrganizationName = organizationName;
            Description = description;
            CountryName = countryName;
            ProvinceName = provinceName;
            CityName = cityName;
            Id = organizationId;
        }

        public string Description { get; set; }

        public string CountryName { get; set; }

        public string ProvinceName { get; set; }

        public string CityName { get; set; }

        public string OrganizationName { get; set; }

        /// <summary>
        /// Prefers Description and falls back to OrganizationName when Description is null, empty
        /// or whitespace.
        /// </summary>
        [CustomIgnore]
        public string DisplayName => string.IsNullOrWhiteSpace(Description) ? OrganizationName : Description;

        public bool Equals(OrganizationInfo other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Compares the five text fields and ignores Id, so two records with different Ids but
            // the same text are equal.
            return string.Equals(Description, other.Description) &&
                   string.Equals(ProvinceName, other.ProvinceName) && string.Equals(CityName, other.CityName) &&
                   string.Equals(OrganizationName, other.OrganizationName) &&
                   string.Equals(CountryName, other.CountryName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((OrganizationInfo) obj);
        }

        public override int GetHashCode()
        {
            // Overflow in the multiply-by-397-and-XOR chain wraps instead of throwing; hashing the
            // same five fields as Equals keeps equal objects hashing alike.
            unchecked
            {
                var hashCode = Description?.GetHashCode() ?? 0;
                hashCode = (hashCode*397) ^ (ProvinceName?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (CityName?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (OrganizationName?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (CountryName?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Static object.Equals handles null operands before delegating to the overridden Equals.
        /// </summary>
        public static bool operator ==(OrganizationInfo left, OrganizationInfo right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(OrganizationInfo left, OrganizationInfo right)
        {
            return !Equals(left, right);
        }
    }
}
