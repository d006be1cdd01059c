/*
 * Hosts a modal text box for audio input and keeps its caret in step with an
 * AudioInputDialogViewModel taken from the DataContext. Before an update, the view model raises
 * AudioInputUpdating and the window copies the caret index into the view model. After an update,
 * AudioInputUpdate makes the window restore that index on the UI thread. When the view model is in
 * report mode, a size change centres the window on a chosen monitor's working area.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AudioInput;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// AudioInputDiaglogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AudioInputDiaglogWindow : ModalWindow
    {
        public AudioInputDiaglogWindow()
            : base(true)
        {
            InitializeComponent();
            
            CaptionElements = new FrameworkElement[]
            {
              Header,
            };
        }

        /// <summary>
        /// Holds the view model whose events are currently subscribed, so they can be unsubscribed
        /// when the DataContext changes.
        /// </summary>
        private AudioInputDialogViewModel _viewModel;

        private void ModalWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaches from the previous view model first, so a replaced view model no longer
            // moves this window's caret.
            if (_viewModel != null)
            {
                _viewModel.AudioInputUpdate -= OnAudioInputUpdate;
                _viewModel.AudioInputUpdating -= OnAudioInputUpdating;
            }
            _viewModel = DataContext as AudioInputDialogViewModel;
            if (_viewModel != null)
            {
                _viewModel.AudioInputUpdate += OnAudioInputUpdate;
                _viewModel.AudioInputUpdating += OnAudioInputUpdating;
                this.AudioInputText.Focus();
            }
        }

        private void OnAudioInputUpdating()
        {
            _viewModel.CaretIndex = AudioInputText.CaretIndex;
        }

        private void OnAudioInputUpdate()
        {
            // Dispatcher.Invoke runs the caret change on the window's UI thread. Selecting the end
            // of the text first clears any selection before the saved caret index is applied.
            this.Dispatcher.Invoke(() =>
            {
                AudioInputText.Select(AudioInputText.Text.Length, 0);
                AudioInputText.CaretIndex = _viewModel.CaretIndex;
            });
        }

        /// <summary>
        /// Forwards only the first text change to the view model, because the handler removes
        /// itself on that first call.
        /// </summary>
        private void AudioInputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.OnAudioInputUpdate();
            AudioInputText.TextChanged -= AudioInputText_TextChanged;
        }

        private void ModalWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
           var vm = DataContext as AudioInputDialogViewModel;
            if (vm != null && vm.IsReport)
            {
                // Screens are ordered by left edge. With one screen, the first entry of AllScreens
                // is used; with two, the right one; with three or more, the third from the left.
                // Example: working area Left 1920, Width 1920 and window Width 800 give Left =
                // 1920 + 560 = 2480.
                var screens = Screen.AllScreens;
                var orderScreens = screens.OrderBy(r => r.Bounds.X);
                var workScreen = screens.FirstOrDefault();
                if (screens.Count() == 2)
                {
                    workScreen = orderScreens.ToList()[1];
                }
                else if (screens.Count() > 2)
                {
                    workScreen = orderScreens.ToList()[2];
                }
                Top = workScreen.WorkingArea.Top + (workScreen.WorkingArea.Height - Height) / 2;
                Left = workScreen.WorkingArea.Left +  (workScreen.WorkingArea.Width - Width) / 2;            
            }

        }
    }
}
