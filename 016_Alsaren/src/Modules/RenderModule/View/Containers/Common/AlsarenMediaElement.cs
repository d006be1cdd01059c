/*
 * Plays a replay clip through a WPF MediaElement under manual control. Setting AlsarenImage loads
 * and starts the clip, or stops and hides it. The MediaEnded handler restarts the clip so it
 * loops. The stretch mode is recomputed whenever the clip opens or the size limits change, so
 * clips larger than the limits shrink to fit and smaller ones stay at native size.
 */
namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Models.Base.ParamMetas;
    using Alsaren.Models.Base.ViewPorts;
    using Alsaren.Services.SystemServices;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure;

    /// <summary>
    /// Class AlsarenMediaElement
    /// </summary>
    public class AlsarenMediaElement : MediaElement
    {
        /// <summary>
        /// AlsarenImageProperty
        /// </summary>
        public static readonly DependencyProperty AlsarenImageProperty =
            DependencyProperty.Register(
            "AlsarenImage",
            typeof(IReplayImage),
            typeof(AlsarenMediaElement),
            new FrameworkPropertyMetadata(OnAlsarenImagePropertyChanged));

        /// <summary>
        /// Image
        /// </summary>
        public IReplayImage AlsarenImage
        {
            get { return (IReplayImage)GetValue(AlsarenImageProperty); }
            set { SetValue(AlsarenImageProperty, value); }
        }

        public AlsarenMediaElement()
        {
            // Manual behavior lets the Play and Stop calls in this class drive playback; the end
            // and open handlers are wired once for the element's lifetime.
            this.LoadedBehavior = MediaState.Manual;
            this.MediaEnded += new RoutedEventHandler(this.OnMediaEnded);
            this.MediaOpened += new RoutedEventHandler(this.OnMediaOpened);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == MaxWidthProperty || e.Property == MaxHeightProperty)
            {
                this.UpdateStretchMode();
            }
        }

        private void OnMediaOpened(object sender, RoutedEventArgs e)
        {
            // The natural video size is not known until the media opens, so the stretch choice is
            // made again here.
            this.UpdateStretchMode();
        }

        private void UpdateStretchMode()
        {
            // Example: a 1280x720 clip with MaxWidth 800 and MaxHeight 600 is wider than the limit
            // and gets Uniform, scaling down with its aspect kept; a 640x480 clip fits and gets
            // None. A limit of 0 or less disables scaling.
            if (MaxHeight > 0 && MaxWidth > 0 && (NaturalVideoWidth > MaxWidth || NaturalVideoHeight > MaxHeight))
            {
                this.Stretch = System.Windows.Media.Stretch.Uniform;
            }
            else
            {
                this.Stretch = System.Windows.Media.Stretch.None;
            }
        }

        /// <summary>
        /// OnAlsarenImagePropertyChanged
        /// </summary>
        private static void OnAlsarenImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlsarenMediaElement mediaElement = (AlsarenMediaElement)d;
            IUriContainer uriContainer = e.NewValue as IUriContainer;
            if (uriContainer != null)
            {
                mediaElement.Source = uriContainer.ImageSource;
                mediaElement.Visibility = Visibility.Visible;
                mediaElement.Play();
            }
            else
            {
                // Stop resets the position, so the next clip does not resume mid-way; Source is
                // left as it was.
                mediaElement.Stop();
                mediaElement.Visibility = Visibility.Collapsed;
            }
        }

        private void OnMediaEnded(object sender, RoutedEventArgs e)
        {
            var mediaElement = (AlsarenMediaElement)sender;
            // Stop rewinds to the start before Play, so the clip loops without end.
            mediaElement.Stop();
            mediaElement.Play();
        }
    }
}
