/*
 * Lets WPF bindings reach PasswordBox.Password, which is not a dependency property, through the
 * attached Password property. Setting Attach to true hooks the box's PasswordChanged event, and
 * each edit then copies the box text into Password and its length into PasswordLength. Values
 * pushed from the binding source travel the other way through OnPasswordPropertyChanged. The
 * private IsUpdating flag marks writes that came from the box, so they are not written back into
 * it.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Helpers
{
    public static class PasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password",
                typeof(string), typeof(PasswordBoxHelper),
                new FrameworkPropertyMetadata(null, OnPasswordPropertyChanged));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach",
                typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false, Attach));

        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool),
                typeof(PasswordBoxHelper));

        /// <summary>
        /// Updated only by PasswordChanged. It follows edits made in the box, but not values set
        /// through Password, because those are applied with the handler detached.
        /// </summary>
        public static readonly DependencyProperty PasswordLengthProperty =
            DependencyProperty.RegisterAttached("PasswordLength", typeof(int),
                typeof(PasswordBoxHelper),
                new UIPropertyMetadata(0));
        
        public static readonly DependencyProperty PasswordFocusProperty =
            DependencyProperty.RegisterAttached("PasswordFocus", typeof(bool),
                typeof(PasswordBoxHelper),
                new UIPropertyMetadata(true));
        
        public static int GetPasswordLength(DependencyObject obj)
        {
            return (int) obj.GetValue(PasswordLengthProperty);
        }

        public static void SetPasswordLength(DependencyObject obj, int value)
        {
            obj.SetValue(PasswordLengthProperty, value);
        }

        public static bool GetPasswordFocus(DependencyObject obj)
        {
            return (bool) obj.GetValue(PasswordFocusProperty);
        }

        public static void SetPasswordFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(PasswordFocusProperty, value);
        }

        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool) dp.GetValue(AttachProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string) dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool) dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            if (passwordBox != null)
            {
                // The handler is detached while the box is written, so setting Password does not
                // run PasswordChanged and echo the value back. It is re-attached afterwards even
                // when Attach was never set, and the -= first keeps it from being added twice.
                passwordBox.PasswordChanged -= PasswordChanged;

                // IsUpdating is true only while PasswordChanged is copying the box's own text, and
                // in that case the box already holds this value.
                if (!GetIsUpdating(passwordBox))
                {
                    passwordBox.Password = (string) e.NewValue;
                }

                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void Attach(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            if (passwordBox == null)
                return;

            // Switching Attach from true to false removes the handler, and switching from false to
            // true adds it.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            if (passwordBox != null)
            {
                // IsUpdating brackets SetPassword because that call raises
                // OnPasswordPropertyChanged synchronously, and that callback must not write the
                // same text back into the box.
                SetIsUpdating(passwordBox, true);
                SetPassword(passwordBox, passwordBox.Password);
                SetIsUpdating(passwordBox, false);
                // The length is set after the flag is cleared and reflects the box's current text.
                SetPasswordLength(passwordBox, passwordBox.Password.Length);
            }
        }
    }
}
