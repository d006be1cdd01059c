/*
 * Picks the text brush for an item bound with a `ManipulatingObject`. It returns GreenYellow when
 * the item is the one being manipulated in the Render or Measure state, and Yellow otherwise,
 * including when `values[1]` is not a `ManipulatingObject`.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Alsaren.Modules.CommentModule.View;
using Alsaren.Modules.RenderModule.View.Adorners;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Comment
{
    /// <summary>
    /// 动态获得文字颜色
    /// </summary>
    public class ForegroundToBrushConverter:IMultiValueConverter
    {
        /// <summary>
        /// Both brushes are static, so one instance of each is shared by every binding that uses
        /// this converter.
        /// </summary>
        private static readonly SolidColorBrush GreenBackground = new SolidColorBrush(Colors.GreenYellow);
        private static readonly SolidColorBrush YellowBackground = new SolidColorBrush(Colors.Yellow);
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var newAdornerData = values[0] as IAdornerViewModel;
            var adornerObj = values[1] as ManipulatingObject;
            if (adornerObj != null)
            {
                // The item counts as manipulated when it is the `ManipulatingItem` itself, or an
                // `IAdornerViewModel` whose `Adorner` is that item.
                if (values[0] == adornerObj.ManipulatingItem || (newAdornerData != null && newAdornerData.Adorner == adornerObj.ManipulatingItem))
                {
                    if (adornerObj.ManipulatingState == ManipulatingState.Render || adornerObj.ManipulatingState == ManipulatingState.Measure)
                        return GreenBackground;
                }
            }
            return YellowBackground;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
