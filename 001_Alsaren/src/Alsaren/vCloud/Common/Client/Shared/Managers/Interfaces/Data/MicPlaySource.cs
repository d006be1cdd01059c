namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    /// <summary>
    /// Who plays the microphone back to the speaker: the device settings, another settings view, a
    /// local test, a course, a participant or a remote communication.
    /// </summary>
    public enum MicPlaySource
    {
        Main,
        External,
        Local,
        Course,
        ParticipantMember,
        RemoteCommunication
    }
}
