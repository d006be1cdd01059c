/*
 * Base view model contract: change notification, a settable description, enabled and visible
 * flags, and a read-only Display.
 */
using System.ComponentModel;

namespace Alsaren.Infrastructure.ViewModels
{
    public interface IViewModel : INotifyPropertyChanged
    {
        string Description { get; set; }
        bool IsEnabled { get; set; }
        bool IsVisible { get; set; }
        string Display { get; }
    }
}
