/*
 * Lets a PasswordBox's text take part in data binding through an attached string property named
 * Password. Setting the attached Attach property to true subscribes to the box's PasswordChanged
 * event, which copies the typed text into Password. A value written to Password from outside, such
 * as from a binding source, is pushed into the box. A private IsUpdating flag marks copies that
 * start in the box, so they are not written back into it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.SystemSettingModule.Helper
{
    public static class PasswordBoxHelper
    {
        /// <summary>
        /// Attached string that mirrors the box's text, with a default of null. Its change callback
        /// pushes each new value into the PasswordBox.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password",
                typeof(string), typeof(PasswordBoxHelper),
                new FrameworkPropertyMetadata(null, OnPasswordPropertyChanged));

        /// <summary>
        /// Attached switch. True subscribes the box to PasswordChanged and false unsubscribes it.
        /// </summary>
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach",
                typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false, Attach));

        /// <summary>
        /// Private flag that is true only while PasswordChanged is copying the box's text into
        /// Password.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordBoxHelper));


        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
           return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        /// <summary>
        /// Runs on every change of Password. The handler is detached before the box is written so
        /// that assigning passwordBox.Password does not raise PasswordChanged and loop back into
        /// SetPassword. When IsUpdating is set, the change came from the box itself, so its text is
        /// left alone.
        /// </summary>
        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            passwordBox.PasswordChanged -= PasswordChanged;

            if (!(bool)GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            if (passwordBox == null) return;
            // Checking OldValue keeps the handler from being removed when it was never added. The
            // NewValue check adds it exactly once per switch to true.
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
            PasswordBox passwordBox = sender as PasswordBox;

            // Wrapping the copy in IsUpdating makes OnPasswordPropertyChanged skip writing the
            // same text back into the box.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
