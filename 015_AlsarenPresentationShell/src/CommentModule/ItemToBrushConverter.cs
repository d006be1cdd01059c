/*
 * Chooses an item's background from the manipulation state in values[1] and the converter
 * parameter. When the item in values[0], directly or through its adorner, is the ManipulatingItem,
 * the state decides. Moving, Rotating or ReadyToTransform returns the parameter if it is a
 * SolidColorBrush. Selected returns dark gray. Other items and states fall back to the parameter
 * as an application resource key, or to transparent when the parameter is not a string.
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

    public class ItemToBrushConverter : IMultiValueConverter
    {
        /// <summary>
        /// Frozen in the static constructor so a single instance can be handed out to every
        /// binding.
        /// </summary>
        private static readonly SolidColorBrush SelectedBackground;
        private static readonly SolidColorBrush TransparentBackground;

        #region Constructors

        static ItemToBrushConverter()
        {
            SelectedBackground = new SolidColorBrush(Colors.DarkGray);
            SelectedBackground.Freeze();

            TransparentBackground = new SolidColorBrush(Colors.Transparent);
            TransparentBackground.Freeze();
        }

        #endregion
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var itemViewModel = values[0] as IAdornerViewModel;
            var manipulatingObject = values[1] as ManipulatingObject;
            if (manipulatingObject != null)
            {
                // The double negation reads as: state is Moving or Rotating, or state is
                // ReadyToTransform.
                if (!(manipulatingObject.ManipulatingState != ManipulatingState.Moving
                            && manipulatingObject.ManipulatingState != ManipulatingState.Rotating)
                            ||
                            manipulatingObject.ManipulatingState == ManipulatingState.ReadyToTransform)
                {
                    if (values[0] == manipulatingObject.ManipulatingItem
                    || (itemViewModel != null && itemViewModel.Adorner == manipulatingObject.ManipulatingItem))
                    {
                        var brush = parameter as SolidColorBrush;
                        // A parameter that is not a brush falls through to the resource-key path
                        // below and, not being a string either, ends as transparent.
                        if (brush != null) return brush;
                    }
                }
                else if (manipulatingObject.ManipulatingState == ManipulatingState.Selected)
                {
                    if (values[0] == manipulatingObject.ManipulatingItem
                    || (itemViewModel != null && itemViewModel.Adorner == manipulatingObject.ManipulatingItem))
                    {
                        return SelectedBackground;
                    }
                }
            }
            // Example: a non-target item with parameter "SomeKey" gets
            // Application.Current.Resources["SomeKey"]; with a brush as parameter it gets
            // transparent.
            var resourceKey = parameter as string;
            if (resourceKey != null)
            {
                return Application.Current.Resources[resourceKey];
            }
            else return TransparentBackground;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; a brush is never turned back into the bound values.
            throw new NotImplementedException();
        }
        #endregion
    }
}
