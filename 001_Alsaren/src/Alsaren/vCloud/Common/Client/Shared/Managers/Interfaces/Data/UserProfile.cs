/*
 * Holds a login's user name, password and id, with equality based on name and password only.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class UserProfile : IEquatable<UserProfile>, IClientModel
    {
        public string UserName { get; }

        public string Password { get; }

        public string Id { get; }

        public UserProfile(string userName, string password, string id)
        {
            UserName = userName;
            Password = password;
            Id = id;
        }

        public bool Equals(UserProfile other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Id is ignored: two profiles with the same name and password but different Ids are
            // equal.
            return string.Equals(UserName, other.UserName) && string.Equals(Password, other.Password);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((UserProfile) obj);
        }

        public override int GetHashCode()
        {
            // Unchecked arithmetic lets the multiply by 397 wrap on overflow; a null name or
            // password contributes zero.
            unchecked
            {
                return ((UserName != null ? UserName.GetHashCode() : 0) * 397) ^ (Password != null ? Password.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// Static object.Equals handles null operands before the typed comparison.
        /// </summary>
        public static bool operator ==(UserProfile left, UserProfile right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UserProfile left, UserProfile right)
        {
            return !Equals(left, right);
        }
    }
}
