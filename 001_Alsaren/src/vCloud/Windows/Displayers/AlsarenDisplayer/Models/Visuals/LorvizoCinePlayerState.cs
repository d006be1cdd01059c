namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals
{
    /// <summary>
    /// Play and pause each exist in a manual and an auto form, so code can tell a user action from
    /// one made by the player.
    /// </summary>
    public enum LorvizoCinePlayerState
    {
        ManualPause,
        ManualPlay,
        AutoPause,
        AutoPlay
    }
}
