/*
 * A boot-time scan mode pairing an internal mode name with a display name. Equality and hashing
 * use only the mode name, and ToString returns the display name.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Visuals
{
    public sealed class SystemBootupScanMode
    {
        public string DisplayName { get; private set; }

        public string ModeName { get; private set; }

        public SystemBootupScanMode(string modeName, string displayName)
        {
            // Null names are rejected, but empty strings are accepted.
            if (modeName == null || displayName == null)
            {
                throw new InvalidDataException("modeName or displayName is empty.");
            }

            DisplayName = displayName;
            ModeName = modeName;
        }

        /// <summary>
        /// DisplayName is ignored, so ("X", "First") equals ("X", "Second").
        /// </summary>
        private bool Equals(SystemBootupScanMode other)
        {
            return string.Equals(ModeName, other.ModeName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SystemBootupScanMode)obj);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, and cannot throw because the constructor rules out a null
            // ModeName.
            return ModeName.GetHashCode();
        }

        public static bool operator ==(SystemBootupScanMode left, SystemBootupScanMode right)
        {
            // Static object.Equals handles nulls before calling the override, so two nulls compare
            // equal and a single null compares unequal.
            var ret = Equals(left, right);

            return ret;
        }

        public static bool operator !=(SystemBootupScanMode left, SystemBootupScanMode right)
        {
            var ret = !Equals(left, right);

            return ret;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
