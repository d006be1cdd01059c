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
        AutoPlay,
        // the one-way play the cine view model's loop restart checks for; this player has none, so it never takes it
        PlaySingleDirect
    }
}
