/*
 * Forwards calls that arrive with string arguments to the IVBoxControlManager looked up once at
 * construction, ignoring empty input.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.CartSystem
{
    class VBoxJsBindObject
    {
        private readonly IVBoxControlManager _vBoxControlManager;

        public VBoxJsBindObject()
        {
            _vBoxControlManager = AppManager.Instance.GetManager<IVBoxControlManager>();
        }
        /// <summary>
        /// A port that is not an integer is dropped silently; e.g. "104" maps DicomPort 104 with
        /// the given service flag.
        /// </summary>
        public void CallRemoteProxyPort(bool useDicomService, string port)
        {
            if (string.IsNullOrEmpty(port))
            {
                return;
            }

            if (int.TryParse(port, out int port0))
            {
                _vBoxControlManager.SetPortMapped(new DicomContent() { DicomPort = port0, UseDicomService = useDicomService });
            }
        }

        /// <summary>
        /// Sets the terminal name before assigning the device to the user; only when the manager
        /// then reports it assigned is the DICOM port fetched and applied, and a null result leaves
        /// the mapping unchanged.
        /// </summary>
        public async void CallUserUniqueId(string server, string uniqueId, string terminalName)
        {
            if (string.IsNullOrEmpty(uniqueId))
            {
                return;
            }

            _vBoxControlManager.TerminalName = terminalName;
            await _vBoxControlManager.AssignUltrasoundToUserAsync(server, uniqueId);
            if (_vBoxControlManager.IsUltrasoundAssigned)
            {
                DicomContent dicomContent = await _vBoxControlManager.GetDicomPortAsync();
                if (dicomContent != null)
                {
                    _vBoxControlManager.SetPortMapped(dicomContent);
                }
            }
        }

        public void CallIpConfig(string ip)
        {
            if (string.IsNullOrEmpty(ip))
            {
                return;
            }

            _vBoxControlManager.UpdateIpConfig(ip);
        }
    }
}
