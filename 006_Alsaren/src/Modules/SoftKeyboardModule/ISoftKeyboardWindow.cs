/*
 * Contract for a soft keyboard window that is shown for a given focused element, hidden again, and
 * reports whether it is visible.
 */
using System.Windows;

namespace Alsaren.Modules.SoftKeyboardModule
{
    public interface ISoftKeyboardWindow
    {
        bool IsVisible { get; }

        void Show(FrameworkElement focusedElement);

        void Hide();
    }
}
