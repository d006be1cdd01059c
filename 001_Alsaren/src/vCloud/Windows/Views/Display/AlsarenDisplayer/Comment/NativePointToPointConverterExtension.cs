/*
 * Maps a point through a matrix and shifts it so an element of the given height and width is
 * placed around it. The size of the shift depends on the working-area width of the screen in use.
 * Inputs are `values[0]` the point, `values[1]` the `Matrix`, `values[2]` the height and
 * `values[3]` the width.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Comment
{
    /// <summary>
    /// 屏幕适配转换器
    /// </summary>
    public class NativePointToPointConverterExtension : MarkupExtension, IMultiValueConverter
    {
        private static readonly NativePointToPointConverterExtension Instance = new NativePointToPointConverterExtension();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // While the matrix binding has no value, the converter passes `UnsetValue` on so the
            // binding uses its fallback instead of failing the casts below.
            if (values[1] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }
            
            var visual = (Matrix)values[1];
            var editorCommentHeight = (double)values[2];
            var editorCommentWidth = (double)values[3];

            var beforePoint = visual.Transform((Point) values[0]);
            // With several monitors the first non-primary screen's working width is used; with one
            // monitor the primary screen's. If no screen matches, the width stays 0 and the last
            // branch applies.
            var screens = System.Windows.Forms.Screen.AllScreens;

            double screenWith = 0;
            if (screens.Length > 1)
            {
                var screen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s => !s.Primary);
                if (screen != null)
                {
                    screenWith = screen.WorkingArea.Width;
                }
            }
            else
            {
                var screen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s => s.Primary);
                if (screen != null)
                {
                    screenWith = screen.WorkingArea.Width;
                }
            }

            // The tiers are checked from widest down, so the first threshold reached wins. For
            // example, a 1920-wide area centres the element with a half-width and half-height
            // shift. A 1366-wide area falls to the 1360 tier, shifting by a quarter of the width
            // and four fifths of the height.
            if (screenWith >= 1900)
                beforePoint.Offset(-editorCommentWidth / 2, -editorCommentHeight / 2);
            else if (screenWith >= 1680)//1680*1050
                beforePoint.Offset(-2 * editorCommentWidth / 5, -3 * editorCommentHeight / 5);
            else if (screenWith >= 1600)//1600*900
                beforePoint.Offset(-2 * editorCommentWidth / 5, -2 * editorCommentHeight / 3);
            else if (screenWith >= 1360)
                beforePoint.Offset(-editorCommentWidth / 4, -4 * editorCommentHeight / 5);
            else if (screenWith >= 1280)
                beforePoint.Offset(-editorCommentWidth / 8, -13 * editorCommentHeight / 15);
            else if (screenWith >= 1024)
                beforePoint.Offset(-editorCommentWidth / 5, -3 * editorCommentHeight / 4);
            else
                beforePoint.Offset(-editorCommentWidth / 2, -editorCommentHeight / 2);

            return beforePoint;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every XAML use gets the same static instance, which holds no state.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }
    }
}
