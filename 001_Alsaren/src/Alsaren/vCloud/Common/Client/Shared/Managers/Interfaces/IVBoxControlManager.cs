using System;
using System.Threading;
using System.Threading.Tasks;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The cart system's link to its VBox: finding the box on the LAN, the ultrasound it carries,
    /// assigning that ultrasound to the user and mapping its DICOM port.
    /// </summary>
    public interface IVBoxControlManager : IClientManager
    {
        string VBoxUrl { get; }

        string VBoxIp { get; }

        string TerminalName { get; set; }

        bool IsUltrasoundAssigned { get; }

        event EventHandler<string> VBoxUrlChanged;

        bool SearchvBox(VBoxSearchMode mode, CancellationToken token, string fixedIp = "");

        Task<UltrasoundContent> GetUltrasoundUniqueIdAsync();

        Task<DicomContent> GetDicomPortAsync();

        void SetPortMapped(DicomContent content);

        Task AssignUltrasoundToUserAsync(string serverUrl, string uniqueId);

        void UpdateIpConfig(string ip);

        void RaisePageLoadedSuccess(int code);
    }
}
