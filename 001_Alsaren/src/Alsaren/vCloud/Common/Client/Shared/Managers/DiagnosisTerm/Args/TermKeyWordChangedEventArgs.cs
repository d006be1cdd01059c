using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm.Args
{
    /// <summary>
    /// The keyword the term lists are filtered by.
    /// </summary>
    public class TermKeyWordChangedEventArgs : EventArgs
    {
        public TermKeyWordChangedEventArgs(string keyWord)
        {
            KeyWord = keyWord;
        }

        public string KeyWord { get; }
    }
}
