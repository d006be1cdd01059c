/*
 * Draws a determinate progress bar whose indicator width follows Value and runs a repeating glow
 * sweep across the filled part. A value change or a track resize sets the indicator width, cancels
 * the sweep and restarts a one-second timer. The sweep is rebuilt only when that timer fires or
 * visibility changes, so a bar whose value changes more often than once a second shows no glow.
 * Template parts are fetched in OnApplyTemplate and rehooked each time the template is applied.
 */
namespace Alsaren.Presentation.Controls.Primitives
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using Alsaren.Infrastructure;
    using System.Windows.Threading;

    [TemplatePart(Name = AlsarenProgressBar.IndicatorTemplateName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = AlsarenProgressBar.TrackTemplateName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = AlsarenProgressBar.GlowingRectTemplateName, Type = typeof(FrameworkElement))]
    public class AlsarenProgressBar : RangeBase
    {
        /// <summary>
        /// One keyframe animation reused for every sweep; UpdateAnimation clears and refills its
        /// keyframes each time, and it targets Margin so the glow moves by its left margin.
        /// </summary>
        private readonly ThicknessAnimationUsingKeyFrames _animation = new ThicknessAnimationUsingKeyFrames();
        /// <summary>
        /// Quiet period after the last value or size change: restarted by
        /// SetProgressBarIndicatorLength and stopped in OnTimeout, so it fires once per burst of
        /// changes.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private FrameworkElement _glow;
        private FrameworkElement _indicator;
        private FrameworkElement _track;
        private const string GlowingRectTemplateName = "PART_GlowRect";
        private const string IndicatorTemplateName = "PART_Indicator";
        private const string TrackTemplateName = "PART_Track";
        private static readonly bool Debug;

        static AlsarenProgressBar()
        {
            Debug = false;
            UIElement.FocusableProperty.OverrideMetadata(typeof(AlsarenProgressBar), new FrameworkPropertyMetadata(false));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AlsarenProgressBar), new FrameworkPropertyMetadata(typeof(AlsarenProgressBar)));
            // The default range is 0 to 1, so a Value of 0.4 fills 40% unless Maximum is set.
            RangeBase.MaximumProperty.OverrideMetadata(typeof(AlsarenProgressBar), new FrameworkPropertyMetadata(1.0));
        }

        public AlsarenProgressBar()
        {
            Storyboard.SetTargetProperty(_animation, new PropertyPath(FrameworkElement.MarginProperty));
            _animation.RepeatBehavior = RepeatBehavior.Forever;
            _timer.Interval = TimeSpan.FromSeconds(1.0);
            _timer.Tick += OnTimeout;
            _timer.IsEnabled = false;
            IsVisibleChanged += OnVisibleChanged;
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Logger.WriteLineInfoIf(Debug, "AlsarenProgressBar OnVisibleChanged");

            UpdateAnimation();
        }

        private void OnTimeout(object sender, EventArgs e)
        {
            Logger.WriteLineInfoIf(Debug, "AlsarenProgressBar OnTimeout");

            _timer.Stop();
            UpdateAnimation();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Stop the glow and unhook the old track before the parts are replaced, so the
            // outgoing elements keep no animation or handler from this control.
            if (_glow != null)
            {
                _glow.BeginAnimation(FrameworkElement.MarginProperty, null);
            }

            if (_track != null)
            {
                _track.SizeChanged -= OnTrackSizeChanged;
            }

            _track = GetTemplateChild(TrackTemplateName) as FrameworkElement;
            _indicator = GetTemplateChild(IndicatorTemplateName) as FrameworkElement;
            _glow = GetTemplateChild(GlowingRectTemplateName) as FrameworkElement;

            if (_track != null)
            {
                _track.SizeChanged += OnTrackSizeChanged;
            }
        }

        private void OnTrackSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetProgressBarIndicatorLength();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            SetProgressBarIndicatorLength();
        }

        private void SetProgressBarIndicatorLength()
        {
            if ((_track != null) && (_indicator != null))
            {
                double min = Minimum;
                double max = Maximum;
                double value = Value;
                // An empty or inverted range counts as full. Example: Minimum 0, Maximum 1, Value
                // 0.25 on a 200-wide track gives an indicator width of 50.
                double filledFraction = max <= min ? 1.0 : ((value - min) / (max - min));
                _indicator.Width = filledFraction * _track.ActualWidth;

                if (_glow != null)
                {
                    // Any change stops the sweep and restarts the timer; OnTimeout later rebuilds
                    // the sweep from the new indicator width.
                    _glow.BeginAnimation(FrameworkElement.MarginProperty, null);

                    _timer.Stop();
                    _timer.Start();
                }
            }
        }

        private void UpdateAnimation()
        {
            if (_glow != null)
            {
                // Clear the running sweep first; it restarts only when the bar is visible and both
                // glow and indicator have positive width (an unset Width is NaN and fails the
                // test).
                _glow.BeginAnimation(FrameworkElement.MarginProperty, null);

                if (IsVisible && (_glow.Width > 0) && (_indicator.Width > 0))
                {
                    // The sweep travels from fully left of the indicator to fully past its right
                    // edge at 200 units per second. Example: indicator 100 and glow 20 give left
                    // -20 and from 120, a 140-unit travel, so a 0.7 s duration; the distance is
                    // truncated to whole units first.
                    double from = _indicator.Width + _glow.Width;
                    double left = -1.0 * _glow.Width;
                    TimeSpan duration = TimeSpan.FromSeconds((int)(from - left) / 200.0);
                    TimeSpan span2 = TimeSpan.FromSeconds(1.0);
                    TimeSpan beginTime;

                    // If the glow's left margin, read after the clear above, lies inside the
                    // travel range, a negative BeginTime starts the sweep partway along: margin 30
                    // with left -20 gives -0.25 s.
                    if ((_glow.Margin.Left > left) && (_glow.Margin.Left < (from - 1.0)))
                    {
                        beginTime = TimeSpan.FromSeconds((-1.0 * (_glow.Margin.Left - left)) / 200.0);
                    }
                    else
                    {
                        beginTime = TimeSpan.Zero;
                    }

                    _animation.BeginTime = beginTime;
                    // The extra second in Duration holds the glow past the far end before each
                    // repeat.
                    _animation.Duration = new Duration(duration + span2);
                    _animation.KeyFrames.Clear();
                    _animation.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(left, 0.0, 0.0, 0.0), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.0))));
                    _animation.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(from, 0.0, 0.0, 0.0), KeyTime.FromTimeSpan(duration)));
                    _glow.BeginAnimation(FrameworkElement.MarginProperty, _animation);

                    Logger.WriteLineInfoIf(Debug, "AlsarenProgressBar _glowingRectStoryboard Begin");
                }
            }
        }
    }
}
