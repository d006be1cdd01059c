/*
 * Prepares the system tags and adds them to the MessageTag registry so the message reader can
 * resolve them. Initialize must run before any system message is read. It creates the tags first,
 * because Register passes whatever SystemTags currently holds. A static flag makes repeated
 * Register calls return early.
 */
namespace Alsaren.IUS.Common.Transfer
{
    public class SystemInitializer
    {
        private static bool _registerd = false;

        public static void Initialize()
        {
            SystemTags.Initialize();
            Register();
        }

        public static void Register()
        {
            if (_registerd) return;
            MessageTag.RegisterTag(SystemTags.Result);
            MessageTag.RegisterTag(SystemTags.ResultCode);

            MessageTag.RegisterTag(SystemTags.TransferMessage);
            MessageTag.RegisterTag(SystemTags.TransferTokenId);
            MessageTag.RegisterTag(SystemTags.TransferData);

            MessageTag.RegisterTag(SystemTags.SequenceMessage);
            MessageTag.RegisterTag(SystemTags.SequenceCount);
            MessageTag.RegisterTag(SystemTags.SequenceIndex);
            MessageTag.RegisterTag(SystemTags.SequenceData);

            MessageTag.RegisterTag(SystemTags.EchoToken);
            MessageTag.RegisterTag(SystemTags.Echo);
            MessageTag.RegisterTag(SystemTags.EchoResult);
            _registerd = true;
        }
    }
}
