/*
 * Internal name categories with explicit codes 0 to 6, from Admin to UserGroup, none skipped.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal enum DuplicatedNameCategory
    {
        Admin = 0,
        Feature = 1,
        User = 2,
        Terminal = 3,
        Organization = 4,
        PosterConfig = 5,
        UserGroup = 6,
    }
}
