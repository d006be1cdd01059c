/*
 * Declares an attached bool property named DeleteMode that any DependencyObject can carry. The
 * static getter and setter read and write it on the given object, and it defaults to false because
 * no metadata is registered.
 */
using System.Windows;

namespace Alsaren.Modules.RenderModule.View.Extensions
{
   public class AdornerManipulator:DependencyObject
    {
       public static readonly DependencyProperty DeleteModeProperty = DependencyProperty.RegisterAttached("DeleteMode", typeof (bool), typeof (AdornerManipulator));

       public static bool GetDeleteMode(DependencyObject obj)
       {
           return (bool) obj.GetValue(DeleteModeProperty);
       }

       public static void SetDeleteMode(DependencyObject obj, bool value)
       {
           obj.SetValue(DeleteModeProperty, value);
       }
    }
}
