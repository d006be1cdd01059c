using System.Windows; using System.Windows.Media; 
namespace Alsaren.Modules.RenderModule.View.Adorners.ColorBars
{
    /// <summary>
    /// Provide the base class for views of <see cref="ColorBarViewModel{T}"/>.
    /// </summary>
    public abstract class ColorBarView : SychroAdornerViewBase
    {


        /// <summary>
        /// Identifies the <see cref="Fill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(ColorBarView),
            new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> used to draw the background of this bar.
        /// </summary>
        public Brush Fill
        {
            // Rendering uses this brush as the fill of the Bounds rectangle.
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Bounds"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BoundsProperty =
            DependencyProperty.Register("Bounds", typeof(Rect), typeof(ColorBarView),
            new FrameworkPropertyMetadata(Rect.Empty, OnProperyChaned));

        /// <summary>
        /// Gets or sets the rectangle.
        /// </summary>
        public Rect Bounds
        {
            get { return (Rect)GetValue(BoundsProperty); }
            set { SetValue(BoundsProperty, value); }
        }




        /// <summary>
        /// Initializes a new instance of the <see cref="ColorBarView"/> class.
        /// </summary>
        public ColorBarView()
        {
        }


        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // An empty rectangle means the bar has not been laid out yet; drawing is skipped
            // rather than drawing a zero-size or invalid rectangle.
            var rect = Bounds;
            if (!rect.IsEmpty)
            {
                // Pen comes from the base view; this draws the bar background only, and derived
                // views add their labels on top.
                drawingContext.DrawRectangle(Fill, Pen, rect);
            }
        }
    }
}
