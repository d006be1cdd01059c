using System;using System.Windows; using System.Windows.Media; 
namespace Alsaren.Modules.RenderModule.View.Adorners.ColorBars
{
    /// <summary>
    /// View for <see cref="FlowColorBarViewModel"/>.
    /// </summary>
    public class FlowColorBarView : ColorBarView
    {
        // 图GAIN字体最大，以适应警告信息。
        private const double MaxFontSize = 14;

        /// <summary>
        /// Identifies the <see cref="Max"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(string), typeof(FlowColorBarView),
            new FrameworkPropertyMetadata("", OnProperyChaned));

        /// <summary>
        /// Identifies the <see cref="Min"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(string), typeof(FlowColorBarView),
            new FrameworkPropertyMetadata("", OnProperyChaned));

        /// <summary>
        /// Identifies the <see cref="Unit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register("Unit", typeof(string), typeof(FlowColorBarView),
            new FrameworkPropertyMetadata(string.Empty, OnProperyChaned));

        /// <summary>
        /// Max is centred on the top edge of the bar and min on the bottom edge; both are built
        /// once and refreshed in OnUpdate.
        /// </summary>
        private readonly FormattedAnnotation _max;
        private readonly FormattedAnnotation _min;

        private Typeface _typeface;


        /// <summary>
        /// Gets or sets the max velocity/reject displayed at the top of the bar.
        /// </summary>
        public string Max
        {
            get { return (string)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// Gets or sets the min velocity/reject at the bottom of the bar.
        /// </summary>
        public string Min
        {
            get { return (string)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Gets or sets the unit displayed at the bottom of the bar.
        /// </summary>
        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }



        /// <summary>
        /// Gets the min size of the font.影响色标数值变化后的显示图GAIN。
        /// </summary>
        protected override double MinFontSize
        {
            // Together with MaxFontSize this bounds the label font to 9 to 14.
            get { return 9; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowColorBarView"/> class.
        /// </summary>
        public FlowColorBarView()
        {
            // The typeface is created before the annotations that use it; OnFontStyleChanged
            // recreates it when the font style changes.
            _typeface = CreateTypeface(this);
            _max = new FormattedAnnotation(Alsaren.Infrastructure.Enums.AlignmentEnum.Center, _typeface);
            _min = new FormattedAnnotation(Alsaren.Infrastructure.Enums.AlignmentEnum.Top, _typeface);
        }

        /// <summary>
        /// 此方法是协调 PropertyChanged 事件和 CoerceValue 事件所报告的值的最后一步元素。
        /// </summary>
        /// <param name="basevalue">元素系统为属性值提出的值，类型为<see cref="object"/>。</param>
        /// <returns>属性的强制值。返回的值直接设置为属性值。如果合适，返回的值将还原为默认值。如果返回值是
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>，属性系统将以属性的默认值替代该
        /// 值。强制值因输入的值有效而更改，但也可以调整为其它值。</returns>
        protected override object OnFontSizeCoerceValueCallback(double basevalue)
        {
            // Clamps the requested size into [MinFontSize, MaxFontSize]; for example 20 becomes 14
            // and 6 becomes 9.
            return Math.Max(MinFontSize, Math.Min(MaxFontSize, basevalue));
        }

        /// <summary>
        /// Called after the current behavior has changed for the current layout system. This method has no default implementation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnFontStyleChanged(object sender, EventArgs e)
        {
            _typeface = CreateTypeface(this);

            base.OnFontStyleChanged(sender, e);
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        protected override void OnUpdate()
        {
            // Labels are positioned relative to Bounds, so nothing is updated while the bar has no
            // bounds.
            if (!Bounds.IsEmpty)
            {
                double width = ScaledFontSize;

                // x is the horizontal centre of the bar; the max label is anchored at the top edge
                // and the min label at the bottom edge.
                double x = Bounds.Left + Bounds.Width / 2;
                Point p = new Point(x, Bounds.Top);
                _max.Update(p, string.Format("{0}", Max), _typeface, width, Foreground);

                p = new Point(x, Bounds.Bottom);
                // Min and unit are put on two lines under the bar.
                _min.Update(p, string.Format("{0}\r\n{1}", Min, Unit), _typeface, width, Foreground);
                // Caps the min and unit text at 40 units wide, so longer text wraps instead of
                // widening the label.
                _min.FormattedText.MaxTextWidth = 40;

                // The base update runs only after the labels are refreshed and only when bounds
                // exist.
                base.OnUpdate();
            }
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Without bounds, OnUpdate never positioned the labels, so they are not drawn.
            if (Bounds != Rect.Empty)
            {
                drawingContext.DrawText(_max.FormattedText, _max.Position);
                drawingContext.DrawText(_min.FormattedText, _min.Position);
            }
        }
    }
}
