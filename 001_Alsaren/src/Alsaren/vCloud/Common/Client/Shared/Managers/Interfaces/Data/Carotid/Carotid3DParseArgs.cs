using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// A new parse state of the exam's 3D files, with the message key to show when it failed.
    /// </summary>
    public class Carotid3DParseArgs : EventArgs
    {
        public Carotid3DParseArgs(Carotid3DParseState state, string message)
        {
            ParseState = state;
            Message = message;
        }

        public Carotid3DParseState ParseState { get; }

        public string Message { get; }
    }
}
