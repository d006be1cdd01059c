/*
 * Chooses an item's background from the `ManipulatingObject` in `values[1]`. A matching item in
 * the Render, Measure or None state gets the `SolidColorBrush` passed as the converter parameter.
 * A matching item in the Selected state gets dark gray. Everything else falls back to the
 * application resource named by a string parameter, or to a transparent brush.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Alsaren.Modules.CommentModule.View;
using Alsaren.Modules.RenderModule.View.Adorners;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Comment
{
    public class ItemToBrushConverter : IMultiValueConverter
    {
        private static readonly SolidColorBrush SelectedBackground = new SolidColorBrush(Colors.DarkGray);
        private static readonly SolidColorBrush TransparentBackground = new SolidColorBrush(Colors.Transparent);

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var newAdornerData = values[0] as IAdornerViewModel;
            var adornerObj = values[1] as ManipulatingObject;
            if (adornerObj != null)
            {
                // The None state is grouped with Render and Measure here, so a matched item keeps
                // the parameter brush even when nothing is being manipulated.
                if (adornerObj.ManipulatingState == ManipulatingState.Render ||
                    adornerObj.ManipulatingState == ManipulatingState.Measure
                    || adornerObj.ManipulatingState == ManipulatingState.None)
                {
                    if (values[0] == adornerObj.ManipulatingItem ||
                        (newAdornerData != null && newAdornerData.Adorner == adornerObj.ManipulatingItem))
                    {
                        // If the parameter is not a brush, a matched item falls through to the
                        // resource and transparent fallbacks below.
                        if (parameter is SolidColorBrush)
                        {
                            return parameter as SolidColorBrush;
                        }
                    }
                }
                else if (adornerObj.ManipulatingState == ManipulatingState.Selected )
                {
                    if (values[0] == adornerObj.ManipulatingItem ||
                        (newAdornerData != null && newAdornerData.Adorner == adornerObj.ManipulatingItem))
                    {
                        return SelectedBackground;
                    }
                }
            }
            // The string parameter is used as a key into `Application.Current.Resources`; a key
            // that is not present yields null from the dictionary indexer.
            if (parameter is String)
            {
                return Application.Current.Resources[parameter];
            }
            return TransparentBackground;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
