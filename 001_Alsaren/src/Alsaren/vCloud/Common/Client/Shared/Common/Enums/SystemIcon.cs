namespace Alsaren.vCloud.Common.Client.Shared.Common.Enums
{
    /// <summary>
    /// System icon
    /// </summary>
    public enum SystemIcon
    {
        /// <summary>
        /// Only one icon kind is defined, so any lookup by this enum currently resolves to the
        /// default user image.
        /// </summary>
        DefaultUser,
    }
}
