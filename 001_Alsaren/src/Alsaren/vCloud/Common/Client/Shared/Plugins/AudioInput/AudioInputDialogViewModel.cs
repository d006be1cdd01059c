using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AudioInput
{
    /// <summary>
    /// Dictation dialog of a report text: starts recording when opened, puts each dictated text in
    /// at the caret, hands the text to the caller on submit and stops recording when closed.
    /// </summary>
    public class AudioInputDialogViewModel : ModalPageViewModel, IAudioInputDialogViewModel
    {
        private readonly IInteligentAudioManager _inteligentAudioManager;
        private readonly Action<string> _onSubmit;
        private string _text;

        public AudioInputDialogViewModel(string title, string text, AudioToTextMode audioToTextMode, Action<string> onSubmit, bool isReport)
        {
            Title = title;
            _text = text;
            _onSubmit = onSubmit;
            IsReport = isReport;
            _inteligentAudioManager = AppManager.Instance.GetManager<IPlatformManager>().InteligentAudioManager;
            _inteligentAudioManager.TextMessageArrived += OnTextMessageArrived;
            _inteligentAudioManager.StartRecord(audioToTextMode);
        }

        /// <summary>
        /// Raised before a dictated text changes Text, so the window can keep its caret.
        /// </summary>
        public event Action AudioInputUpdating;

        /// <summary>
        /// Raised once Text changed, so the window puts its caret at CaretIndex.
        /// </summary>
        public event Action AudioInputUpdate;

        public string Title { get; }

        /// <summary>
        /// Opened from a report editor (the window centres on the report's screen).
        /// </summary>
        public bool IsReport { get; }

        public int CaretIndex { get; set; }

        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(() => Text);
                }
            }
        }

        /// <summary>
        /// The window shows the starting text: the caret goes to its end.
        /// </summary>
        public void OnAudioInputUpdate()
        {
            CaretIndex = Text.Length;
            AudioInputUpdate?.Invoke();
        }

        private void OnTextMessageArrived(object sender, string message)
        {
            AudioInputUpdating?.Invoke();
            var index = Math.Min(CaretIndex, Text.Length);
            Text = Text.Insert(index, message);
            CaretIndex = index + message.Length;
            AudioInputUpdate?.Invoke();
        }

        protected override void OnExecuteSubmitCommand(object o)
        {
            _onSubmit?.Invoke(Text);
            base.OnExecuteSubmitCommand(o);
        }

        protected override void OnClosedRequest()
        {
            _inteligentAudioManager.TextMessageArrived -= OnTextMessageArrived;
            _inteligentAudioManager.StopRecord();
            base.OnClosedRequest();
        }
    }
}
