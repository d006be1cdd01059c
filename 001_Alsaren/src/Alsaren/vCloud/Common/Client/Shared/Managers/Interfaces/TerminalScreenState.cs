namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// How a terminal in a consultation shows its screens.
    /// </summary>
    public enum TerminalScreenState
    {
        None,
        Single,
        combine,
        Extended
    }
}
