/*
 * One member of a chat table, with a freshly generated Id per instance, a default-avatar fallback,
 * and value equality over table, member, name and avatar.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class LocalTableMember : LocalDbModelBase, IEquatable<LocalTableMember>
    {
        public string TableId { get; set; }

        public string MemberId { get; set; }

        public string MemberName { get; set; }

        public byte[] SmallAvatar { get; set; }

        public bool IsRemoved { get; set; }

        [IgnoreDataMember]
        public byte[] DisplaySmallAvatar
        {
            get
            {
                // An avatar that is null or has zero bytes falls back to the default user avatar
                // image.
                if (SmallAvatar != null && SmallAvatar.Any())
                    return SmallAvatar;
                return LoadImageHelper.LoadDefaultUserAvatar();
            }
        }

        public LocalTableMember()
        {
            // Each new instance gets its own generated Id; Id plays no part in equality.
            Id = IdHelper.Generate<string>();
        }

        public bool Equals(LocalTableMember other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // IsRemoved and Id are ignored; the avatar arrays are compared by reference, so two
            // members holding separate arrays with identical bytes are unequal.
            return string.Equals(TableId, other.TableId) && string.Equals(MemberId, other.MemberId) && string.Equals(MemberName, other.MemberName) && Equals(SmallAvatar, other.SmallAvatar);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((LocalTableMember) obj);
        }

        public override int GetHashCode()
        {
            var hashCode = (TableId != null ? TableId.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (MemberId != null ? MemberId.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (MemberName != null ? MemberName.GetHashCode() : 0);
            // Array GetHashCode is reference-based, matching the reference comparison of
            // SmallAvatar in Equals.
            hashCode = (hashCode * 397) ^ (SmallAvatar != null ? SmallAvatar.GetHashCode() : 0);
            return hashCode;
        }
    }
}
