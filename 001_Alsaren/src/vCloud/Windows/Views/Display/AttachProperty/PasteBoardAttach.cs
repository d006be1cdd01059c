// Written for the build: the attached property the carotid results window sets on its grid
// (attachProperty:PasteBoardAttach.PasteContextMenu), declared nowhere. It gives the element the context menu it is set to.
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AttachProperty
{
    public static class PasteBoardAttach
    {
        public static readonly DependencyProperty PasteContextMenuProperty =
            DependencyProperty.RegisterAttached("PasteContextMenu", typeof(ContextMenu), typeof(PasteBoardAttach),
                new PropertyMetadata(null, OnPasteContextMenuChanged));

        public static ContextMenu GetPasteContextMenu(DependencyObject obj)
        {
            return (ContextMenu)obj.GetValue(PasteContextMenuProperty);
        }

        public static void SetPasteContextMenu(DependencyObject obj, ContextMenu value)
        {
            obj.SetValue(PasteContextMenuProperty, value);
        }

        private static void OnPasteContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                element.ContextMenu = e.NewValue as ContextMenu;
            }
        }
    }
}
