namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// The exam the carotid display shows.
    /// </summary>
    public class CarotidExamData
    {
        public string Id { get; set; }

        /// <summary>
        /// The exam record the exam belongs to (a stored measure image is kept under it).
        /// </summary>
        public string ExamRecordId { get; set; }

        public CarotidInfo CarotidInfo { get; set; }
    }
}
