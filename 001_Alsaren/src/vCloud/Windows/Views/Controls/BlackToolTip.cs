/*
 * A tooltip that draws its own black, rounded box with white wrapping text and keeps itself
 * centred along the side of its target. OnPropertyChanged copies Text into the inner TextBlock and
 * turns Direction into the matching Placement mode. Whenever the tooltip's rendered size changes,
 * UpdateOffset recomputes the vertical or horizontal offset from the target's actual size and the
 * tooltip's own actual size, so the centring follows changes in wrapped text height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace vCloud.Windows.Views.Controls
{
    internal class BlackToolTip : ToolTip
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
            typeof(string),
            typeof(BlackToolTip),
            new PropertyMetadata(null));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register("Direction",
            typeof(PlacementDirection),
            typeof(BlackToolTip));

        public PlacementDirection Direction
        {
            get { return (PlacementDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        readonly Border _border;
        readonly TextBlock _textBlock;

        public BlackToolTip()
        {
            // The base ToolTip's border, padding and colours are cleared so that only the inner
            // black Border below is visible.
            BorderThickness = new Thickness(0);
            Padding = new Thickness(0);
            Background = Brushes.Transparent;
            Foreground = Brushes.Transparent;

            _border = new Border
            {
                Background = Brushes.Black, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0.5),
                CornerRadius = new CornerRadius(4)
            };

            _textBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center,
                Background = Brushes.Transparent, Foreground = Brushes.White, FontSize = 14, Margin = new Thickness(8),
                TextWrapping = TextWrapping.Wrap
            };
            _border.Child = _textBlock;

            Content = _border;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The offset is recomputed on every size change, for example when new text wraps to
            // more lines and the tooltip grows taller.
            UpdateOffset();
            base.OnRenderSizeChanged(sizeInfo);
        }

        private void UpdateOffset()
        {
            // Only a FrameworkElement target exposes ActualHeight and ActualWidth; for any other
            // target, or with no target, the offsets are left as they are.
            if (PlacementTarget is FrameworkElement)
            {
                if (Direction == PlacementDirection.Right || Direction == PlacementDirection.Left)
                {
                    var target = ((FrameworkElement)PlacementTarget).ActualHeight;
                    var self = ActualHeight;
                    // Example: a 40-high target and a 30-high tooltip give (40 - 30) / 2 = 5, so
                    // the centres line up; a tooltip taller than its target gets a negative offset
                    // and overhangs equally above and below.
                    var offset = (target - self) / 2;
                    VerticalOffset = offset;
                }
                else if (Direction == PlacementDirection.Top || Direction == PlacementDirection.Bottom)
                {
                    var target = ((FrameworkElement)PlacementTarget).ActualWidth;
                    var self = ActualWidth;
                    var offset = (target - self) / 2;
                    HorizontalOffset = offset;
                }
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Text is kept in the dependency property and pushed to the TextBlock here, so
            // bindings on Text reach the visible text.
            if (e.Property == TextProperty)
            {
                var text = (string)e.NewValue;
                _textBlock.Text = text;
            }

            // Placement changes only when Direction changes, so until Direction is set the tooltip
            // keeps its inherited Placement; a value outside the four handled cases leaves it
            // unchanged.
            if (e.Property == DirectionProperty)
            {
                var direction = (PlacementDirection)e.NewValue;

                if (direction == PlacementDirection.Left)
                {
                    Placement = PlacementMode.Left;
                }

                if (direction == PlacementDirection.Top)
                {
                    Placement = PlacementMode.Top;
                }

                if (direction == PlacementDirection.Right)
                {
                    Placement = PlacementMode.Right;
                }

                if (direction == PlacementDirection.Bottom)
                {
                    Placement = PlacementMode.Bottom;
                }
            }
        }
    }
}
