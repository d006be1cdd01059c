/*
 * Exposes an untyped ItemSource object; ISelector builds on it.
 */
namespace Alsaren.Infrastructure.ViewModels
{
    public interface IItemsSource
    {
        object ItemSource { get; }
    }
}
