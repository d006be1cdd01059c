namespace Alsaren.Modules.ProbApplicationModule
{
    /// <summary>
    /// Written from its callers: the probe and application choice of the user interface (the
    /// standard one or the simple one) over the probe manager.
    /// </summary>
    public interface IProbeService
    {
        /// <summary>The touch panel shows the probe-and-application page.</summary>
        bool ShowProbeApplication { get; }

        /// <summary>The panels show the button that saves the current preset.</summary>
        bool ShowSaveButton { get; }

        /// <summary>Opens the probe-and-application choice.</summary>
        void ChooseProbeAndApp();

        /// <summary>Flips the flag that marks the next probe activation as the user's own.</summary>
        void ToggleUserOperated();

        /// <summary>Puts the current application's preset back as it was stored.</summary>
        void ResetApplicationPreset();
    }
}
