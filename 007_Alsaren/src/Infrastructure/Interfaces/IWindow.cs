/*
 * The window contract IUiService creates and shows: GenerateViewModel builds the ModalUiViewModel
 * from a data context, and AfterWindowShow follows the show.
 */
using System.Windows;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Infrastructure.Interfaces
{
    public interface IWindow
    {
        bool CanBeClosedOnUnfreezed { get; }
        ModalUiViewModel ViewModel { get; }
        event DependencyPropertyChangedEventHandler DataContextChanged;
        void GenerateViewModel(object dataContext);
        void AfterWindowShow();
    }
}
