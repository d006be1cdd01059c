/*
 * Represents one key of an on-screen keyboard: each instance holds its key text and, when
 * KeyBoardClick fires, passes that text to the term manager's SetKeyBoardClick, so a null manager
 * makes the click do nothing.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    public class KeyBoardViewModel : ViewModel
    {
        private readonly IDiagnosisTermManager _termManager;
        public string KeyValue { get; private set; }
        public ButtonCommand KeyBoardClick { get; private set; }

        public KeyBoardViewModel(string keyValue, IDiagnosisTermManager termManager)
        {
            this._termManager = termManager;
            this.KeyValue = keyValue;
            KeyBoardClick = new ButtonCommand(OnKeyBoardClick);
        }

        private void OnKeyBoardClick(object o)
        {
            _termManager?.SetKeyBoardClick(KeyValue);
        }
    }
}
