/*
 * Freezable that holds any object in its Data dependency property so bindings can reach it as a
 * resource. CreateInstanceCore supplies the new instance that Freezable cloning needs.
 */
using System.Windows;

namespace vCloud.Windows.Views
{
    public class BindingProxy : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
    }
}
