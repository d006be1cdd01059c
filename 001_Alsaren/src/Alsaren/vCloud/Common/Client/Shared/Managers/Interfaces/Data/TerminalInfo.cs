/*
 * Describes a terminal, its owning organization and its live capabilities, with display-name
 * fallbacks and value equality over a subset of its fields. The constructors set the stored fields
 * and online state; the two live-talk flags are left for callers to set.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class TerminalInfo : LocalDbModelBase, IEquatable<TerminalInfo>
    {
        /// <summary>
        /// Maps organizationDescription onto OrganizationDecription and id onto the inherited Id;
        /// CreateTime keeps its default here.
        /// </summary>
        public TerminalInfo(string id, string description, bool isOnline, string name, string model, string organizationId, string organizationDescription, string fileToken, string organizationName, string creatorUserId, bool supportLive)
        {
            Description = description;
            IsOnline = isOnline;
            Name = name;
            Model = model;
            OrganizationId = organizationId;
            OrganizationDecription = organizationDescription;
            Id = id;
            FileToken = fileToken;
            OrganizationName = organizationName;
            CreatorUserId = creatorUserId;
            SupportLive = supportLive;
        }

        /// <summary>
        /// Chains to the eleven-argument constructor, then sets CreateTime.
        /// </summary>
        public TerminalInfo(string id, string description, bool isOnline, string name, string model, string organizationId, string organizationDescription, string fileToken, string organizationName, string creatorUserId, bool supportLive, DateTime time)
            : this(id, description, isOnline, name, model, organizationId, organizationDescription, fileToken, organizationName, creatorUserId, supportLive)
        {
            CreateTime = time;
        }

        public TerminalInfo()
        {
        }

        public string OrganizationId { get; set; }

        public string OrganizationDecription { get; set; }

        public string OrganizationName { get; set; }

        public string Name { get; set; }

        public string Model { get; set; }

        public string Description { get; set; }

        public string FileToken { get; set; }

        public string CreatorUserId { get; set; }

        public DateTime CreateTime { get; set; }

        [CustomIgnore]
        public bool IsOnline { get; set; }

        public bool SupportLive { get; set; }

        /// <summary>
        /// In a live talk: the terminal publishes its ultrasound live.
        /// </summary>
        [CustomIgnore]
        public bool TerminalLiveEnabled { get; set; }

        /// <summary>
        /// In a live talk: the terminal publishes its camera live.
        /// </summary>
        [CustomIgnore]
        public bool CameraLiveEnabled { get; set; }

        /// <summary>
        /// Falls back to Name when Description is null, empty or whitespace.
        /// </summary>
        [CustomIgnore]
        public string TerminalDisplayName => string.IsNullOrWhiteSpace(Description) ? Name : Description;

        /// <summary>
        /// Same fallback rule: OrganizationName when OrganizationDecription is blank.
        /// </summary>
        [CustomIgnore]
        public string OrganizationDisplayName => string.IsNullOrWhiteSpace(OrganizationDecription) ? OrganizationName : OrganizationDecription;

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((TerminalInfo) obj);
        }

        public bool Equals(TerminalInfo info)
        {
            if (ReferenceEquals(info, null)) return false;
            if (ReferenceEquals(this, info)) return true;

            // Compares organization id, name, model, description, online state and live support,
            // and ignores Id, FileToken, creator, creation time, organization names and live
            // flags. Because IsOnline counts, the same terminal before and after going offline
            // compares unequal.
            return string.Equals(OrganizationId, info.OrganizationId) &&
                   string.Equals(Name, info.Name) &&
                   string.Equals(Model, info.Model) &&
                   string.Equals(Description, info.Description) &&
                    IsOnline == info.IsOnline &&
                    SupportLive == info.SupportLive;
        }

        public override int GetHashCode()
        {
            // Hashes the same fields as Equals except SupportLive, so equal terminals still hash
            // alike; terminals that differ only in SupportLive share a hash but are unequal.
            unchecked
            {
                var hashCode = OrganizationId?.GetHashCode() ?? 0;
                hashCode = (hashCode*397) ^ (Name?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (Model?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (Description?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ IsOnline.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Delegates through static object.Equals, so nulls are handled before the typed Equals
        /// runs.
        /// </summary>
        public static bool operator ==(TerminalInfo left, TerminalInfo right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TerminalInfo left, TerminalInfo right)
        {
            return !Equals(left, right);
        }
    }
}
