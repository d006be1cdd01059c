using System;
using System.Threading.Tasks;
using System.Windows;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Views
{
    /// <summary>
    /// Keeps the client waiting while a long step runs (moving the local data, for one): shows the
    /// translated description, runs the action off the UI thread and closes when it is done.
    /// </summary>
    public partial class ModalActionWindow : Window
    {
        private readonly Action _action;

        public ModalActionWindow(Action action, string description)
        {
            InitializeComponent();
            _action = action;
            DescriptionText.Text = string.IsNullOrEmpty(description) ? string.Empty : TranslateHelper.Translate(description);
            Loaded += OnLoaded;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            try
            {
                await Task.Run(_action);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Modal action failed: {ex}");
            }
            Close();
        }
    }
}
