using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    /// <summary>
    /// The signed-in account's full detail. Lists marked CustomIgnore are excluded from whatever
    /// honours that attribute.
    /// </summary>
    public class AccountDetail : AccountModelBase
    {
        [CustomIgnore]
        public List<Feature> Features { get; set; }
        [CustomIgnore]
        public List<TerminalInfo> Terminals { get; set; }
        [CustomIgnore]
        public List<OrganizationInfo> Organizations { get; set; }

        public UserTypes UserType { get; set; }

        public UserPermissions UserPermission { get; set; }

        /// <summary>
        /// The account's teaching role, read from its user type as the teaching page chooses its role panel.
        /// </summary>
        public RoleType RoleType => UserType == UserTypes.Expert ? RoleType.Teacher : RoleType.Student;

        /// <summary>
        /// The storage token of the account's signature image, and the image itself; kept on this
        /// client only (no server message carries an account's signature).
        /// </summary>
        public string SignatureImageToken { get; set; }

        public byte[] SmallSignature { get; set; }

        /// <summary>
        /// The avatar starts as an empty array rather than null.
        /// </summary>
        public AccountDetail()
        {
            SmallAvatar = new byte[0];
        }
    }
}
