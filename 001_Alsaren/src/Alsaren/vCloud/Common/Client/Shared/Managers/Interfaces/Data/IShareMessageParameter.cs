namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    /// <summary>
    /// What is being shared, a live session or an exam record.
    /// </summary>
    public enum ShareType
    {
        Live,
        ExamRecord,
        // an exam image or movie of the display
        Image,
        Movie
    }

    /// <summary>
    /// Text and type of a share message sent to a target.
    /// </summary>
    public interface IShareMessageParameter
    {
        string TextMessage { get; }

        ShareType ShareType { get; }
    }
}
