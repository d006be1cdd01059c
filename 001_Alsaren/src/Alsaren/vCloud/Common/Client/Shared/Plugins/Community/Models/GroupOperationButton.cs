/*
 * Client model for a group operation button, holding an icon, the button type and the group id it
 * acts on.
 */
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Models
{
    public class GroupOperationButton : IClientModel
    {
        public byte[] Icon { get; set; }

        public byte[] DisplaySmallAvatar
        {
            get
            {
                // A null or zero-length Icon falls back to the default user avatar, which is
                // loaded again on every get.
                if (Icon != null && Icon.Any())
                    return Icon;
                return LoadImageHelper.LoadDefaultUserAvatar();
            }
        }

        public ButtonTypeEnum ButtonType { get; set; }

        public string GroupId { get; set; }
    }
}
