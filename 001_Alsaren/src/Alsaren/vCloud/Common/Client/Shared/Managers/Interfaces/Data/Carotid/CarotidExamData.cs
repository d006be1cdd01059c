namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// The exam the carotid display shows.
    /// </summary>
    public class CarotidExamData
    {
        public string Id { get; set; }

        public CarotidInfo CarotidInfo { get; set; }
    }
}
