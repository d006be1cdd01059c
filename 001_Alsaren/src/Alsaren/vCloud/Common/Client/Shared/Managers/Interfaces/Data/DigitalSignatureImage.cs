/*
 * Image model for a signature image, adding nothing to ImageModel but its own type.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class DigitalSignatureImage : ImageModel
    {
    }
}
