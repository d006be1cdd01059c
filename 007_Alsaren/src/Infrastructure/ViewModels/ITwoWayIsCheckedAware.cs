namespace Alsaren.Infrastructure.ViewModels
{
    /// <summary>
    /// A checked state that a toggle button may also set: it binds IsChecked both ways.
    /// </summary>
    public interface ITwoWayIsCheckedAware : IIsCheckedAware
    {
    }
}
