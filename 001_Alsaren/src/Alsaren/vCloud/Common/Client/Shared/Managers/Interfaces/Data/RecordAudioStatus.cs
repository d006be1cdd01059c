/*
 * State of an audio recording control; Normal is value 0, so it is the default.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public enum RecordAudioStatus
    {
        Normal,
        Recording,
        ReadyToCancel
    }
}
