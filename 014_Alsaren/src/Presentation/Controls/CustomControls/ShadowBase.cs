/*
 * Serves as the base control for shadows that copy a parent border's corner radius and thickness.
 * When its template is applied, it finds PART_Border and calls the virtual OnUpdateCornerRadius,
 * where subclasses set that border's corners. Changes to either parent property are routed through
 * a static callback to the virtual OnParentPropertyChangedCallBack, whose base body does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Controls.CustomControls
{
    [TemplatePart(Name = "PART_Border", Type = typeof(Border))]
    public class ShadowBase : Control
    {
        public static readonly DependencyProperty ParentBorderCornerRadiusProperty =
            DependencyProperty.Register("ParentBorderCornerRadius", typeof(CornerRadius),
            typeof(ShadowBase),
            new FrameworkPropertyMetadata(new CornerRadius(0),
                OnParentPropertyChangedCallBack));

        public static readonly DependencyProperty ParentBorderThicknessProperty =
            DependencyProperty.Register("ParentBorderThickness",
            typeof(Thickness),
            typeof(ShadowBase),
            new FrameworkPropertyMetadata(new Thickness(0),
                OnParentPropertyChangedCallBack));

        public CornerRadius ParentBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(ParentBorderCornerRadiusProperty); }
            set { SetValue(ParentBorderCornerRadiusProperty, value); }
        }

        public Thickness ParentBorderThickness
        {
            get { return (Thickness)GetValue(ParentBorderThicknessProperty); }
            set { SetValue(ParentBorderThicknessProperty, value); }
        }

        protected Border Border
        {
            get;
            private set;
        }
        /// <summary>
        /// Dependency-property callbacks are static, so this forwards to the instance's virtual
        /// hook. It ignores objects that are not ShadowBase.
        /// </summary>
        private static void OnParentPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var buttonTopShadow = d as ShadowBase;
            if (buttonTopShadow != null)
            {
                buttonTopShadow.OnParentPropertyChangedCallBack();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Border must be assigned before UpdateCornerRadius runs, because overrides of
            // OnUpdateCornerRadius write to it.
            Border = Template.FindName("PART_Border", this) as Border;
            UpdateCornerRadius();

        }

        protected virtual void OnParentPropertyChangedCallBack()
        {

        }
        private void UpdateCornerRadius()
        {
            OnUpdateCornerRadius();
        }

        /// <summary>
        /// Override point for subclasses. It runs once per template application, after Border has
        /// been looked up.
        /// </summary>
        protected virtual void OnUpdateCornerRadius()
        {

        }
    }
}
