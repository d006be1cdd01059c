namespace Alsaren.vCloud.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// The kind of a live talk: by text, audio or video (normal, the ultrasound's front camera, a
    /// super-high picture), a common live talk, or a file.
    /// </summary>
    public enum LiveTalkingMode
    {
        Normal,
        TEXT,
        Audio,
        MODE_FRONT,
        SuperHigh,
        CommonLiveTawlk,
        File
    }
}
