/*
 * Student states: Normal is 0 and the default, NoSpeaking is 1.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum StudentState
    {
        Normal,
        NoSpeaking,
    }
}
