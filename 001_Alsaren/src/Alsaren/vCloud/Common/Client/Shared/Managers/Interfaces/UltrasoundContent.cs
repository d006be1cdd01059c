namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The ultrasound a VBox carries, as its /api/userconfig answers.
    /// </summary>
    public class UltrasoundContent
    {
        public string UniqueId { get; set; }

        public string UserName { get; set; }
    }
}
