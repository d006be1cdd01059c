namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// A video of a consultation with the storage file token it was uploaded under.
    /// </summary>
    public class VideoTokenInfo
    {
        public string VideoToken { get; set; }
    }

    /// <summary>
    /// An image of a consultation kept on this computer.
    /// </summary>
    public class ConsultationRecordImage
    {
        public string Id { get; set; }

        public string ConsultationRecordId { get; set; }

        public byte[] ImageBytes { get; set; }
    }

    /// <summary>
    /// A video (.fvid) of a consultation kept on this computer.
    /// </summary>
    public class ConsultationRecordVideo
    {
        public string Id { get; set; }

        public string ConsultationRecordId { get; set; }

        public byte[] ImageBytes { get; set; }
    }
}
