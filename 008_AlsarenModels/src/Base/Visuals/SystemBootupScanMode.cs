using System.IO;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// The startup mode of system. To keep the consist with updt file, the property can't be changed, otherwise, need to change the updt file.
    /// </summary>
    public sealed class SystemBootupScanMode
    {
        /// <summary>Gets the display name.</summary>
        public string DisplayName { get; private set; }

        /// <summary>Gets the name of the mode.</summary>
        public string ModeName { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="SystemBootupScanMode"/>
        /// </summary>
        /// <param name="modeName">Name of mode.</param>
        /// <param name="displayName"> Display name.</param>
        public SystemBootupScanMode(string modeName, string displayName)
        {
            // Only null is rejected here; empty strings are accepted despite the message.
            if (modeName == null || displayName == null)
            {
                throw new InvalidDataException("modeName or displayName is empty.");
            }

            DisplayName = displayName;
            ModeName = modeName;
        }

        private bool Equals(SystemBootupScanMode other)
        {
            // Identity is ModeName alone, so two modes with different display names but the same
            // mode name are equal.
            return string.Equals(ModeName, other.ModeName);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type is compared, so instances of derived types never count as equal.
            if (obj.GetType() != GetType()) return false;
            return Equals((SystemBootupScanMode)obj);
        }

        /// <summary>Returns a hash code for this instance.</summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. </returns>
        public override int GetHashCode()
        {
            // ModeName is never null after construction, so this cannot throw.
            return ModeName.GetHashCode();
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(SystemBootupScanMode left, SystemBootupScanMode right)
        {
            // Static object.Equals handles null on either side before calling the override.
            return Equals(left, right);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(SystemBootupScanMode left, SystemBootupScanMode right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Returns the display name, so lists and combo boxes show the display name and not
            // ModeName.
            return DisplayName;
        }
    }
}
