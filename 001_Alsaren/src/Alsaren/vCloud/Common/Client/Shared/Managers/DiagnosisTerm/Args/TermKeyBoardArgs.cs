using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm.Args
{
    /// <summary>
    /// The key pressed on the term keyboard.
    /// </summary>
    public class TermKeyBoardArgs : EventArgs
    {
        public TermKeyBoardArgs(string keyValue)
        {
            KeyValue = keyValue;
        }

        public string KeyValue { get; }
    }
}
