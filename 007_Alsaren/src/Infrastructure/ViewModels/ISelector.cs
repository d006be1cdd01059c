/*
 * Adds a settable SelectedItem and a SelectedIndex on top of the item source.
 */
namespace Alsaren.Infrastructure.ViewModels
{
    public interface ISelector : IItemsSource
    {
        object SelectedItem { get; set; }
        int SelectedIndex { get; set; }
    }
}
