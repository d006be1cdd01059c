using System;
using System.Windows;
using System.Windows.Threading;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace vCloud.Windows.Views
{
    /// <summary>
    /// The floating hint the UI manager shows: the translated message over the screen's centre for
    /// a few seconds. A new message replaces the one shown and starts the time again.
    /// </summary>
    public partial class HintMessageIndicator : Window, IHintMessageIndicator
    {
        private readonly DispatcherTimer _hideTimer;

        public HintMessageIndicator()
        {
            InitializeComponent();
            _hideTimer = new DispatcherTimer(TimeSpan.FromSeconds(3), DispatcherPriority.Normal, (s, e) =>
            {
                ((DispatcherTimer)s).Stop();
                Hide();
            }, Dispatcher);
            _hideTimer.Stop();
        }

        public void Show(string message)
        {
            Dispatcher.Invoke(() =>
            {
                MessageText.Text = TranslateHelper.Translate(message ?? string.Empty);
                Show();
                _hideTimer.Stop();
                _hideTimer.Start();
            });
        }
    }
}
