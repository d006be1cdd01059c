/*
 * Adds an AdditionalText value shared with IconButton, and wraps each click in an AuditTrial scope
 * labelled with the button's Content.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class AlsarenButton : Button
    {
        public static readonly DependencyProperty AdditionalTextProperty =
            IconButton.AdditionalTextProperty.AddOwner(typeof(AlsarenButton));

        public string AdditionalText
        {
            get
            {
                return (string)GetValue(AdditionalTextProperty);
            }
            set
            {
                SetValue(AdditionalTextProperty, value);
            }
        }

        /// <summary>
        /// Wrapping the button clicked event handler with an auto logging mechanism.
        /// </summary>
        protected override void OnClick()
        {
            // Click handlers and the command run inside this scope, and the using block disposes
            // the AuditTrial after them, even if they throw.
            using (new AuditTrial("User clicks Button:{0} ", Content))
            {
                base.OnClick();
            }
        }
    }
}
