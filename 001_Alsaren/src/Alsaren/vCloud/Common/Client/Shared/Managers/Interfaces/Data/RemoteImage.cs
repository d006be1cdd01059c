/*
 * Image model that also records the terminal exam record and data ids it came from.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class RemoteImage:ImageModel
    {
        public string TerminalRecordId { get; set; }
        public string TerminalDataId { get; set; }
    }
}
