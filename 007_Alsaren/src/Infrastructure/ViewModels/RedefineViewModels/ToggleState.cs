namespace Alsaren.Infrastructure.ViewModels.RedefineViewModels
{
    /// <summary>
    /// Written from its callers (016 FourD EditRoiViewModel): the two indexes of a BoolViewModel, Off (0, false)
    /// and On (1, true).
    /// </summary>
    public enum ToggleState
    {
        Off = 0,
        On = 1
    }
}
