/*
 * Pairs a user's address with a flag telling whether that user is deleted; both are fixed at
 * construction.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class UserDetail
    {
        public bool IsDeleted { get; }

        public LocalUserAddress LocalUserAddress { get; }

        public UserDetail(bool isDeleted, LocalUserAddress localUserAddress)
        {
            IsDeleted = isDeleted;
            LocalUserAddress = localUserAddress;
        }
    }
}
