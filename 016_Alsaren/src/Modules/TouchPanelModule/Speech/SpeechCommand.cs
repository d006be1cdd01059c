/*
 * A toggle button that turns voice recognition on and off and runs the actions that recognized
 * phrases map to. Recognition is wired up only when a touch panel is given and the "VCommand"
 * optional feature equals 1; otherwise the button is hidden. The recognizer's three events keep
 * the check state, the can-execute state and the executed action in step. The "ShowSpeechButton"
 * system setting drives whether the button is visible.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.TouchPanelModule.Speech.SpeechAction;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.TouchPanelModule.Speech
{
    public class SpeechCommand : ToggleCommand
    {
        readonly SpeechRecognition _speechRecognition;
        readonly SpeechActionContainer _speechActionContainer;

        public SpeechCommand(TouchPanelViewModels touchpanel)
            : base("Speech", "VCommand")
        {
            Icon = IconEnum.VCOMMAND;

            // The feature flag defaults to 0, so a missing entry counts as disabled. In that
            // branch _speechRecognition stays null and CanExecute returns false.
            if (null != touchpanel && ResourceManager.GetValue<int>("Product-OptionalFeatures", "VCommand", 0) == 1)
            {
                _speechActionContainer = new SpeechActionContainer(touchpanel);
                _speechRecognition = new SpeechRecognition();
                _speechRecognition.ExcuteCommandChanged += OnExcuteCommandChanged;
                _speechRecognition.CanStartChanged += OnCanStartChanged;
                _speechRecognition.IsRcognizingChanged += OnIsRecognizingChanged;
                var systemSet = ServiceManager.Instance.GetService<ISystemSettingManager>();
                var enableSpeech = systemSet.Parameters.TryGetItem("ShowSpeechButton");

                if (null != enableSpeech)
                {
                    enableSpeech.ValueChanged += EnableSpeechParamOnValueChanged;
                    // Called once directly so that visibility matches the setting's current value,
                    // not only its later changes.
                    EnableSpeechParamOnValueChanged(enableSpeech, EventArgs.Empty);
                }
            }
            else
            {
                IsVisible = false;
            }
        }

        private void OnIsRecognizingChanged(object sender, IsRecognizingEventArgs e)
        {
            // Keeps the toggle in line with the engine's audio state, for example when a device
            // change cancels recognition. An unchanged value is not reassigned.
            if (IsChecked != e.IsRecognizing)
            {
                IsChecked = e.IsRecognizing;
            }
        }

        protected override void OnExecuted(object parameter)
        {
            // IsChecked flips before the engine call. The engine's later audio-state event then
            // confirms or corrects it.
            if (!IsChecked)
            {
                IsChecked = true;
                _speechRecognition.TurnSpeechRecognitionOn();
            }
            else
            {
                IsChecked = false;
                _speechRecognition.TurnSpeechRecognitionOff();
            }

            base.OnExecuted(parameter);
        }

        protected override bool CanExecute(object parameter)
        {
            // CanStart is false when engine setup failed or no capture device exists, which
            // disables the button.
            return base.CanExecute(parameter) && _speechRecognition != null && _speechRecognition.CanStart;
        }

        private void OnCanStartChanged(object sender, EventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        private void OnExcuteCommandChanged(object sender, VoiceRecognizedEventArgs e)
        {
            // A null action means the phrase maps to nothing here, so no action runs and the
            // status text is left as it was.
            var action = _speechActionContainer.GetActionFromCommand(e.Operation, e.Parameter,e.Number);

            if (null != action)
            {
                action.ExcuteAction();
                Infrastructure.Logger.WriteLineInfo("Speech:Excute voice: " + action.Id);
                // The status text is a translated prefix followed by the raw recognized text.
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("SpeechExcute") + e.Voice;
            }
        }

        private void EnableSpeechParamOnValueChanged(object sender, EventArgs eventArgs)
        {
            // Only a BoolParameter sender changes visibility. Any other type is ignored.
            var boolParam = sender as BoolParameter;

            if (null != boolParam)
            {
                IsVisible = boolParam.Value;
            }
        }
    }
}
