/*
 * Picks the highlight brush for an item's foreground. GreenYellow is returned when the
 * ManipulatingObject in values[1] targets the item in values[0] and is Moving or Rotating.
 * Targeting means the item is the ManipulatingItem itself, or is an adorner view model whose
 * Adorner is. Every other combination, including a missing ManipulatingObject, yields Yellow. The
 * test matches the pen color rule of ArrowGeometryToPenConverter.
 */
namespace Alsaren.Presentation.Shell.CommentModule
{
    #region Using Directives

    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Alsaren.Modules.CommentModule.View;
    using System.Globalization;
    using Alsaren.Modules.RenderModule.View.Adorners;

    #endregion

    public class ForegroundToBrushConverter : IMultiValueConverter
    {
        private static readonly SolidColorBrush GreenBackground;
        private static readonly SolidColorBrush YellowBackground;

        #region Constructors

        /// <summary>
        /// Both brushes are created once and frozen, so one instance can be returned to every
        /// binding and cannot be modified by any of them.
        /// </summary>
        static ForegroundToBrushConverter()
        {
            GreenBackground = new SolidColorBrush(Colors.GreenYellow);
            GreenBackground.Freeze();

            YellowBackground = new SolidColorBrush(Colors.Yellow);
            YellowBackground.Freeze();
        }

        #endregion
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var itemViewModel = values[0] as IAdornerViewModel;
            var manipulatingObject = values[1] as ManipulatingObject;
            if (manipulatingObject != null)
            {
                // Both conditions must hold: the item is the target and the state is Moving or
                // Rotating; a target item in any other state falls through to Yellow.
                if (values[0] == manipulatingObject.ManipulatingItem
                    || (itemViewModel != null && itemViewModel.Adorner == manipulatingObject.ManipulatingItem))
                    if (manipulatingObject.ManipulatingState == ManipulatingState.Moving
                            || manipulatingObject.ManipulatingState == ManipulatingState.Rotating)
                        return GreenBackground;

            }
            return YellowBackground;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; a brush is never turned back into the bound values.
            throw new NotImplementedException();
        }

        #endregion
    }
}
