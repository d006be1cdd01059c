/*
 * A user address that can carry a remark name shown in place of the account's own display name.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class LocalUserAddress : AccountModelBase, IAddress
    {
        public string RemarkName { get; set; }

        [CustomIgnore]
        public override string DisplayName
        {
            get
            {
                // A null, empty or whitespace-only remark falls back to the base display name.
                if (string.IsNullOrWhiteSpace(RemarkName))
                {
                    return base.DisplayName;
                }
                return RemarkName;
            }
        }
    }
}
