/*
 * A templated control whose style binds three properties: a corner radius, a highlight flag that
 * defaults to false, and a style for vertical lines that defaults to null. The class has no
 * behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class MaskControl : Control
    {
        /// <summary>
        /// AddOwner reuses Border's CornerRadius identifier instead of registering a new property,
        /// so the same property is shared by both types.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = Border.CornerRadiusProperty.AddOwner(typeof(MaskControl));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty IsHighlightProperty = DependencyProperty.Register("IsHighlight", typeof(bool), typeof(MaskControl), new UIPropertyMetadata(false));

        public bool IsHighlight
        {
            get { return (bool)GetValue(IsHighlightProperty); }
            set { SetValue(IsHighlightProperty, value); }
        }

        public static readonly DependencyProperty VerticalLineStyleProperty = DependencyProperty.Register("VerticalLineStyle", typeof(Style), typeof(MaskControl), new UIPropertyMetadata(null));
        public Style VerticalLineStyle
        {
            get { return (Style)GetValue(VerticalLineStyleProperty); }
            set { SetValue(VerticalLineStyleProperty, value); }
        }
    }
}
