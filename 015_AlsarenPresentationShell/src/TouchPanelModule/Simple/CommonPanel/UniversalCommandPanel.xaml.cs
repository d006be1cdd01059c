/*
 * Implements a panel that slides in from the bottom, widening its viewPort with the gesture
 * offset. It starts collapsed and becomes visible only when a slide starts. It collapses again
 * when a slide out finishes or when the live image stops being frozen. Separately, ShowIndicator
 * mirrors the ShowUniversalPanelIndicator system parameter, and the I-know button clears that
 * parameter and saves settings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CommonPanel
{
    /// <summary>
    /// Interaction logic for UniversalCommandPanel.xaml
    /// </summary>
    public partial class UniversalCommandPanel : UserControl, ISlidePanel
    {
        /// <summary>
        /// Fetched in OnLoaded and unsubscribed in OnUnLoaded, so each load re-fetches it and
        /// re-attaches the FreezedChanged handler.
        /// </summary>
        private ILiveVisual _liveVisual;
        /// <summary>
        /// Stays null when the settings manager is missing, the item is absent, or the item is not
        /// a BoolParameter.
        /// </summary>
        private readonly BoolParameter _showIndicatorParameter;

        public static readonly DependencyProperty ShowIndicatorProperty = DependencyProperty.Register(
            "ShowIndicator", typeof (bool), typeof (UniversalCommandPanel), new PropertyMetadata(default(bool)));

        public bool ShowIndicator
        {
            get { return (bool) GetValue(ShowIndicatorProperty); }
            set { SetValue(ShowIndicatorProperty, value); }
        }

        public UniversalCommandPanel()
        {
            InitializeComponent();
            // Starting collapsed means nothing is shown until OnSlideIn receives SlideStart.
            this.Visibility = Visibility.Collapsed;
            IsVisibleChanged += OnVisibileChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnLoaded;
            ISystemSettingManager systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (systemSetting != null)
            {
                _showIndicatorParameter =
                    systemSetting.Parameters.TryGetItem("ShowUniversalPanelIndicator") as BoolParameter;
                if (_showIndicatorParameter != null)
                {
                    _showIndicatorParameter.ValueChanged += OnShowIndicatorParameterValueChanged;
                }
            }
            // Called once directly so ShowIndicator matches the stored value before any change
            // event. The handler ignores its sender and tolerates a null parameter.
            OnShowIndicatorParameterValueChanged(_showIndicatorParameter, EventArgs.Empty);
        }

        private void OnShowIndicatorParameterValueChanged(object sender, EventArgs e)
        {
            // A missing parameter yields false, hiding the indicator.
            ShowIndicator = _showIndicatorParameter != null && _showIndicatorParameter.Value;
        }


        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            if (_liveVisual != null)
            {
                _liveVisual.FreezedChanged -= OnLiveVisualFreezedChanged;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _liveVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual;
            _liveVisual.FreezedChanged += OnLiveVisualFreezedChanged;
        }

        private void OnLiveVisualFreezedChanged(object sender, EventArgs e)
        {
            // Only a change to unfrozen hides the panel; becoming frozen leaves visibility as it
            // is.
            if (!_liveVisual.Freezed)
            {
                this.Visibility = Visibility.Collapsed;
            }
        }

        private void OnVisibileChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires both ways, but only collapsing resets state. Any path that
            // collapses the panel leaves the viewport at width 0 with IsShowCompleted false, ready
            // for the next slide in.
            if (this.Visibility == Visibility.Collapsed)
            {
                viewPort.Width = 0d;
                IsShowCompleted = false;
            }
        }

        public SlideInPosition Position
        {
            get
            {
                // OnSlideIn compares against this value, so only bottom gestures can open the
                // panel.
                return SlideInPosition.Bottom;
            }
        }

        public bool IsShowCompleted { get; private set; }

        public void OnSlideIn(SlideEventArgs e)
        {
            // Clamps the offset to 0..Width. With Width 300, an offset of 450 gives 300 and an
            // offset of -20 gives 0.
            var offset = Math.Max(0d, Math.Min(this.Width, e.Offset));

            if (e.SlideAction == SlideAction.QueryCanSlide)
            {
                // Refuses to start when already visible or when the gesture comes from another
                // edge.
                e.Cancel = this.IsVisible || e.SlideInPosition != this.Position;
            }
            else if (e.SlideAction == SlideAction.SlideStart)
            {
                // Becoming visible raises IsVisibleChanged, but the panel is not Collapsed, so the
                // width is not reset.
                Visibility = Visibility.Visible;
            }
            else if (e.SlideAction == SlideAction.Slide)
            {
                viewPort.Width = offset;
            }
            else if (e.SlideAction == SlideAction.Completed)
            {
                viewPort.Width = Width;
                IsShowCompleted = true;
            }
            else if (e.SlideAction == SlideAction.Cancel)
            {
                viewPort.Width = 0d;
                Visibility = Visibility.Collapsed;
                IsShowCompleted = false;
            }

        }

        /// <summary>
        /// Width plus the usually negative offset gives the remaining width. With Width 300, an
        /// offset of -120 leaves 180, and -400 clamps to 0.
        /// </summary>
        public void OnSlideOut(SlideEventArgs e)
        {
            var offset = Math.Max(0d, Math.Min(this.Width, this.Width + e.Offset));

            if (e.SlideAction == SlideAction.QueryCanSlide)
            {
                // A separate if: after QueryCanSlide, the else-if chain below matches nothing and
                // does nothing further.
                e.Cancel = this.Visibility != Visibility.Visible;
            }

            if (e.SlideAction == SlideAction.Slide)
            {
                viewPort.Width = offset;
            }
            else if (e.SlideAction == SlideAction.Completed)
            {
                viewPort.Width = 0d;
                Visibility = Visibility.Collapsed;
                IsShowCompleted = false;
            }
            else if (e.SlideAction == SlideAction.Cancel)
            {
                viewPort.Width = Width;
                IsShowCompleted = true;
            }

        }

        /// <summary>
        /// Hides null entries from the filtered collection.
        /// </summary>
        private void BottomKeysFilter(object sender, FilterEventArgs e)
        {
            e.Accepted = e.Item != null;
        }
        /// <summary>
        /// Clearing the parameter raises its ValueChanged through the subscription above, which
        /// turns ShowIndicator off. Modified parameters are saved even when the parameter is
        /// missing.
        /// </summary>
        private void OnIKnowButtonClicked(object sender, RoutedEventArgs e)
        {
            ISystemSettingManager systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (systemSetting != null)
            {
                if (_showIndicatorParameter != null)
                {
                    _showIndicatorParameter.Value = false;
                }
                systemSetting.SaveModifiedParameters();
            }
        }

    }
}
