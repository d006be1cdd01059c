using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.CartSystem
{
    /// <summary>
    /// The VBox's answer to /api/userconfig: a status and the ultrasound it carries.
    /// </summary>
    internal class UltrasoundMessage
    {
        public string Status { get; set; }

        public UltrasoundContent Content { get; set; }
    }

    /// <summary>
    /// The VBox's answer to /api/remoteproxy: a status and its DICOM service.
    /// </summary>
    internal class DicomMessage
    {
        public string Status { get; set; }

        public DicomContent Content { get; set; }
    }
}
