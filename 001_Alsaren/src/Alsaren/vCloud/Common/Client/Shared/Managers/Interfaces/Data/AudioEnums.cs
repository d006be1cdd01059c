/*
 * States of an audio recording dialog, and the two audio file formats AudioType names.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public enum AudioDialogStatus
    {
        Recording,
        AudioTimeTooLong,
        AudioTimeTooShort,
        ReadyToCancel,
    }

    public enum AudioType
    {
        amr,
        wav,
    }
}
