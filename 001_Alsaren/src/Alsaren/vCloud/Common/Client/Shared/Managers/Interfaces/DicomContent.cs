namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// A VBox's DICOM service, as its /api/remoteproxy answers.
    /// </summary>
    public class DicomContent
    {
        public bool UseDicomService { get; set; }

        public int DicomPort { get; set; }
    }
}
