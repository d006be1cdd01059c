namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The answer to assigning a terminal.
    /// </summary>
    public class AssignTerminalResult
    {
        public AssignTerminalResult(AssignResult result)
        {
            Result = result;
        }

        public AssignResult Result { get; }
    }
}
