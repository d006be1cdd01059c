/*
 * Attached Source property for Image that fades images in as they arrive. Setting it freezes the
 * bitmap when possible. It then queues, at Background dispatcher priority, an assignment to
 * Image.Source followed by a half-second opacity animation from 0 to 1. GetSource returns the
 * attached value, not what Image.Source currently shows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Alsaren.Presentation.Shell.ArchiveModule.Archive
{
    public static class ImageLoader
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached("Source", typeof (BitmapSource), typeof (ImageLoader),
                                                new PropertyMetadata(OnSourceChanged));

        public static BitmapSource GetSource(Image image)
        {
            return (BitmapSource) image.GetValue(SourceProperty);
        }

        public static void SetSource(Image image, BitmapSource value)
        {
            image.SetValue(SourceProperty, value);
        }

        private static void ImageQueueOnComplate(Image image, BitmapSource imageSource)
        {
            image.Source = imageSource;

            var storyboard = new Storyboard();
            var storyboard1 = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(storyboard1, image);
            Storyboard.SetTargetProperty(storyboard1, new PropertyPath("Opacity"));
            storyboard.Children.Add(storyboard1);
            storyboard.Begin();
        }

        private static void OnSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var image = o as Image;
            if (image != null)
            {
                var imageSource = (BitmapSource) e.NewValue;
                // Freezing makes the bitmap read-only and lets it be used from threads other than
                // the one that created it. A null value skips this step but is still queued, which
                // clears Source and runs the fade.
                if(imageSource != null && imageSource.CanFreeze)
                    imageSource.Freeze();
                image.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => ImageQueueOnComplate(image,imageSource)));
            }
        }
    }
}
