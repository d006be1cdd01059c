/*
 * Message kinds: System, then Other and My variants of text, audio, exam record, image and live,
 * plus Self audio and image.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Community
{
    public enum MessageCategory
    {
        System,

        OtherText,

        OtherAudio,

        OtherExamRecord,

        OtherImage,

        OtherLive,

        MyText,

        MyAudio,

        MyExamRecord,

        MyImage,

        MyLive,

        SelfAudio,

        SelfImage,
    }
}
