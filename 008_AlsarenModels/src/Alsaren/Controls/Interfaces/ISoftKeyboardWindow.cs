/*
 * Describes a soft keyboard window that can be shown, hidden, repositioned and queried for its
 * position.
 */
using System.Windows;

namespace Alsaren.Controls.Interfaces
{
    public interface ISoftKeyboardWindow
    {
         bool IsOpen { get; set; }

        Point TopLeft { get; }

        void UpdatePosition();

        void Show();

        void Hide();

        bool IsVisible { get; }
    }
}
