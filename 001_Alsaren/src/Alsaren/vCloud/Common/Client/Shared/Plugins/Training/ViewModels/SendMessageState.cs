namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// What became of a message the course chat sent: Sent once it is handed to the message manager.
    /// </summary>
    public enum SendMessageState
    {
        Sent
    }
}
