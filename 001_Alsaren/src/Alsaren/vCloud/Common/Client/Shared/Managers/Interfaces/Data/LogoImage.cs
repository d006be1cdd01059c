/*
 * Image model for a logo, adding nothing to ImageModel but its own type.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class LogoImage : ImageModel
    {
    }
}
