/*
 * Repeat button with its own Text and MaskStyle values that wraps each click in an AuditTrial
 * scope naming the text and the command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class UpDownButton : RepeatButton
    {
        /// <summary>
        /// Reuses TextBlock's Text property, with this type's default set to "UpDownButton".
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            TextBlock.TextProperty.AddOwner(
                typeof (UpDownButton),
                new UIPropertyMetadata("UpDownButton"));

        public static readonly DependencyProperty MaskStyleProperty =
            IconButton.MaskStyleProperty.AddOwner(typeof (UpDownButton));

        public string Text
        {
            get
            {
                return (string) GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public Style MaskStyle
        {
            get
            {
                return (Style) GetValue(MaskStyleProperty);
            }
            set
            {
                SetValue(MaskStyleProperty, value);
            }
        }

        /// <summary>
        /// Wrapping the button clicked event handler with an auto logging mechanism.
        /// </summary>
        protected override void OnClick()
        {
            // Commands not of type Command give null here, so the log line leaves the name empty.
            var command = Command as Command;
            // For Text "Speed" and a command named "Up", the message reads "User clicked Speed
            // UpButton ". A held RepeatButton passes through here on each repeat.
            using (new AuditTrial("User clicked {0} {1}Button ",Text, command != null?command.Name:""))
            {
                base.OnClick();
            }
        }
    }
}
