/*
 * Shows a FrameworkElement over this content control through a WPF adorner layer, controlled
 * entirely by dependency properties. Changes to IsAdornerVisible or AdornerContent both go through
 * ShowOrHideAdornerInternal. That method either creates one FrameworkElementAdorner, adds it to
 * the layer and fades it in, or removes and disconnects it. The adorner and its layer are held as
 * fields, so a second show does nothing until a hide clears both. The content's DataContext is
 * kept equal to the control's own, and StaysOpen is passed on to the live adorner, which handles
 * mouse capture and closing.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Controls.AdornedControl
{
    public class AdornedControl : System.Windows.Controls.ContentControl
    {
        #region Dependency Properties

        /// <summary>
        /// A change re-runs ShowOrHideAdornerInternal with the current IsAdornerVisible value.
        /// </summary>
        public static readonly DependencyProperty AdornerContentProperty = DependencyProperty.Register("AdornerContent", typeof(FrameworkElement), typeof(AdornedControl), new FrameworkPropertyMetadata(OnAdornerContentPropertyChanged));
        /// <summary>
        /// Visual from which the nearest adorner layer is looked up; when null, the lookup starts
        /// from this control.
        /// </summary>
        public static readonly DependencyProperty AdornerLayerSourceProperty = DependencyProperty.Register("AdornerLayerSource", typeof(Visual), typeof(AdornedControl));
        /// <summary>
        /// The X and Y offsets are read only when the adorner is created, so changing them has no
        /// effect on an adorner already shown.
        /// </summary>
        public static readonly DependencyProperty AdornerOffsetXProperty = DependencyProperty.Register("AdornerOffsetX", typeof(double), typeof(AdornedControl));
        public static readonly DependencyProperty AdornerOffsetYProperty = DependencyProperty.Register("AdornerOffsetY", typeof(double), typeof(AdornedControl));
        public static readonly DependencyProperty HorizontalAdornerPlacementProperty = DependencyProperty.Register("HorizontalAdornerPlacement", typeof(AdornerPlacement), typeof(AdornedControl), new FrameworkPropertyMetadata(AdornerPlacement.Inside));
        public static readonly DependencyProperty IsAdornerVisibleProperty = DependencyProperty.Register("IsAdornerVisible", typeof(bool), typeof(AdornedControl), new FrameworkPropertyMetadata(OnIsAdornerVisiblePropertyChanged));
        public static readonly DependencyProperty VerticalAdornerPlacementProperty = DependencyProperty.Register("VerticalAdornerPlacement", typeof(AdornerPlacement), typeof(AdornedControl), new FrameworkPropertyMetadata(AdornerPlacement.Inside));
        /// <summary>
        /// Passed to the live adorner when one exists; otherwise it is applied at the next show.
        /// </summary>
        public static readonly DependencyProperty StaysOpenProperty = DependencyProperty.Register("StaysOpen",typeof(bool),typeof(AdornedControl),new PropertyMetadata(OnStaysOpenPropertyChanged));

        public FrameworkElement AdornerContent
        {
            get { return (FrameworkElement)GetValue(AdornerContentProperty); }
            set { SetValue(AdornerContentProperty, value); }
        }

        public Visual AdornerLayerSource
        {
            get { return (Visual)GetValue(AdornerLayerSourceProperty); }
            set { SetValue(AdornerLayerSourceProperty, value); }
        }

        public double AdornerOffsetX
        {
            get { return (double)GetValue(AdornerOffsetXProperty); }
            set { SetValue(AdornerOffsetXProperty, value); }
        }

        public double AdornerOffsetY
        {
            get { return (double)GetValue(AdornerOffsetYProperty); }
            set { SetValue(AdornerOffsetYProperty, value); }
        }

        public AdornerPlacement HorizontalAdornerPlacement
        {
            get { return (AdornerPlacement)GetValue(HorizontalAdornerPlacementProperty); }
            set { SetValue(HorizontalAdornerPlacementProperty, value); }
        }

        public bool IsAdornerVisible
        {
            get { return (bool)GetValue(IsAdornerVisibleProperty); }
            set { SetValue(IsAdornerVisibleProperty, value); }
        }

        public AdornerPlacement VerticalAdornerPlacement
        {
            get { return (AdornerPlacement)GetValue(VerticalAdornerPlacementProperty); }
            set { SetValue(VerticalAdornerPlacementProperty, value); }
        }

        public bool StaysOpen
        {
            get { return (bool)GetValue(StaysOpenProperty); }
            set { SetValue(StaysOpenProperty, value); }
        }

        /// <summary>
        /// Read by the adorner when the top window's view model requests a close; the constructor
        /// sets it to true.
        /// </summary>
        public bool CanClose { get; set; }

        #endregion

        /// <summary>
        /// Non-null only between a successful show and the next hide; ShowAdornerInternal uses this
        /// to avoid adding a second adorner.
        /// </summary>
        private FrameworkElementAdorner _adorner;
        private AdornerLayer _adornerLayer;

        public AdornedControl()
        {
            CanClose = true;
            Focusable = false;
            // Keeps the adorner content's DataContext in step with this control's.
            DataContextChanged += OnAdornedControlDataContextChanged;
        }

        private static void OnStaysOpenPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var adornedControl = ((AdornedControl)sender);
            if (adornedControl._adorner != null)
            {
                adornedControl._adorner.OnStaysOpenPropertyChanged((bool)e.NewValue);
            }
        }

        private void OnAdornedControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateAdornerDataContext();
        }

        /// <summary>
        /// The DataContext is copied by hand because the content sits under the adorner layer
        /// rather than under this control.
        /// </summary>
        private void UpdateAdornerDataContext()
        {
            if (AdornerContent != null)
            {
                AdornerContent.DataContext = DataContext;
            }
        }

        private static void OnIsAdornerVisiblePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var adornedControl = (AdornedControl)o;
            adornedControl.ShowOrHideAdornerInternal();
        }

        private static void OnAdornerContentPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var adornedControl = (AdornedControl)o;
            adornedControl.ShowOrHideAdornerInternal();
        }

        private void ShowOrHideAdornerInternal()
        {
            if (IsAdornerVisible)
            {
                ShowAdornerInternal();
            }
            else
            {
                HideAdornerInternal();
            }
        }

        private void ShowAdornerInternal()
        {
            // Already shown: nothing to do.
            if (_adorner != null)
            {
                return;
            }
            if (AdornerContent != null)
            {
                // The layer is looked up once per show and cached until HideAdornerInternal clears
                // it.
                if (_adornerLayer == null)
                {
                    _adornerLayer = AdornerLayer.GetAdornerLayer(AdornerLayerSource ?? this);
                }
                // GetAdornerLayer returns null when no adorner layer exists above the source, for
                // example before the control is in a window. In that case nothing is shown until
                // the next property change retries.
                if (_adornerLayer != null)
                {
                    // Starts fully transparent so the animation below fades it in.
                    _adorner = new FrameworkElementAdorner(AdornerContent, this, HorizontalAdornerPlacement, VerticalAdornerPlacement, AdornerOffsetX, AdornerOffsetY) { Opacity = 0 };
                    // The adorner's own flag starts false, so passing false does nothing here, and
                    // passing true only sets the flag.
                    _adorner.OnStaysOpenPropertyChanged(StaysOpen);

                    _adornerLayer.Add(_adorner);
                    // Called after Add, so the content receives this control's DataContext at show
                    // time.
                    UpdateAdornerDataContext();

                    // Animates opacity to 1 over 0.3 seconds; it is frozen because it is never
                    // modified after creation.
                    var animation = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0.3)));
                    animation.Freeze();
                    _adorner.BeginAnimation(OpacityProperty, animation);
                }
            }
        }

        private void HideAdornerInternal()
        {
            // Nothing shown, or no layer was ever found: hiding is a no-op.
            if (_adornerLayer == null || _adorner == null)
            {
                return;
            }
            _adornerLayer.Remove(_adorner);
            var alsarenWindow = _adorner.AdornedElement.GetParentObject<Commons.AlsarenWindow>();
            if (alsarenWindow != null)
            {
                // Shrinking the owning AlsarenWindow's width by one pixel and restoring it makes
                // the window lay itself out again after the adorner is removed.
                alsarenWindow.Width -= 1;
                alsarenWindow.Width += 1;
            }
            // Unhooks handlers and child links so the same content element can be given to a new
            // adorner on the next show.
            _adorner.DisconnectChild();
            _adorner = null;
            // Clearing the layer too means the next show looks it up again from the current
            // AdornerLayerSource.
            _adornerLayer = null;
        }
    }
}
