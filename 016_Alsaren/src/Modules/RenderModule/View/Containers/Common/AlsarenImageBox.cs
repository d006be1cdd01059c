/*
 * Shows a replay frame as a WPF Image: setting AlsarenImage pushes the frame's image source into
 * the inherited Source and toggles visibility, so the control hides itself when there is nothing
 * to show.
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
    /// Class AlsarenImageBox
    /// </summary>
    public class AlsarenImageBox : Image
    {
        /// <summary>
        /// AlsarenImageProperty
        /// </summary>
        public static readonly DependencyProperty AlsarenImageProperty =
            DependencyProperty.Register(
            "AlsarenImage",
            typeof(IReplayImage),
            typeof(AlsarenImageBox),
            new FrameworkPropertyMetadata(OnAlsarenImagePropertyChanged));

        /// <summary>
        /// Image
        /// </summary>
        public IReplayImage AlsarenImage
        {
            get { return (IReplayImage)GetValue(AlsarenImageProperty); }
            set { SetValue(AlsarenImageProperty, value); }
        }

        /// <summary>
        /// OnAlsarenImagePropertyChanged
        /// </summary>
        private static void OnAlsarenImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on this type, so the cast holds for every object it
            // is called with.
            AlsarenImageBox mediaElement = (AlsarenImageBox)d;
            // A new value that is null or does not implement IImageSourceContainer falls to the
            // else branch and clears the picture.
            IImageSourceContainer uriContainer = e.NewValue as IImageSourceContainer;
            if (uriContainer != null)
            {
                mediaElement.Source = uriContainer.ImageSource;
                mediaElement.Visibility = Visibility.Visible;
            }
            else
            {
                // Collapsed takes the element out of layout, so an empty box occupies no space.
                mediaElement.Source = null;
                mediaElement.Visibility = Visibility.Collapsed;
            }
        }
    }
}
