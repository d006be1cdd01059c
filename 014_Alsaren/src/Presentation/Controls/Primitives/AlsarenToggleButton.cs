/*
 * Toggle button that clears its Command while unloaded, restores it on load, and wraps each click
 * in an AuditTrial scope. OnUnloaded stashes the command in _commandBackup, and OnLoaded re-reads
 * a binding if there is one or otherwise restores the stash.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class AlsarenToggleButton : ToggleButton
    {
        private ICommand _commandBackup;
        public AlsarenToggleButton()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (Command != null)
            {
                _commandBackup = Command;
                // SetCurrentValue leaves any binding on Command in place, so OnLoaded can re-read
                // it later.
                SetCurrentValue(CommandProperty, null);
            }
            else
            {
                _commandBackup = null;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var commandBinding = BindingOperations.GetBindingExpressionBase(this, CommandProperty);
            if (commandBinding != null)
            {
                // A binding wins over the stash: UpdateTarget pulls the source value back in place
                // of the null set on unload.
                commandBinding.UpdateTarget();
            }
            else if (_commandBackup != null)
            {
                SetCurrentValue(CommandProperty, _commandBackup);
            }
            _commandBackup = null;
        }

        /// <summary>
        /// Wrapping the button clicked event handler with an auto logging mechanism.
        /// </summary>
        protected override void OnClick()
        {
            var textBlock = this.Content as TextBlock;
            string textBlockContent = string.Empty;
            if(textBlock != null)
            {
                textBlockContent = textBlock.Text;
            }

            // Only TextBlock content gives a label here, so string or other content logs an empty
            // name.
            using (new AuditTrial("Button:{0} clicked", textBlockContent))
            {
                base.OnClick();
            }
        }
    }
}
