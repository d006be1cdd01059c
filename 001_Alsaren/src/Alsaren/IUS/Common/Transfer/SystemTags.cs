/*
 * Holds the built-in tags used by result, transfer, sequence and echo messages as static
 * properties. They stay null until Initialize runs, and a static flag then keeps later calls from
 * replacing them. Dictionary-typed tags act as containers for the integer, string and binary
 * entries paired with them.
 */
namespace Alsaren.IUS.Common.Transfer
{
    internal class SystemTags
    {
        private static bool _initialized = false;

        internal static MessageTag Result { get; private set; }
        internal static MessageTag ResultCode { get; private set; }

        internal static MessageTag TransferMessage { get; private set; }
        internal static MessageTag TransferTokenId { get; private set; }
        internal static MessageTag TransferData { get; private set; }

        internal static MessageTag SequenceMessage { get; private set; }
        internal static MessageTag SequenceCount { get; private set; }
        internal static MessageTag SequenceIndex { get; private set; }
        internal static MessageTag SequenceData { get; private set; }

        internal static MessageTag EchoToken { get; private set; }
        internal static MessageTag Echo { get; private set; }
        internal static MessageTag EchoResult { get; private set; }

        /// <summary>
        /// Each pairing fixes which element a message under that tag must carry; for example,
        /// SequenceCount needs an IntegerElement and SequenceData a BufferElement. Changing a type
        /// here changes the accepted content for both writers and readers.
        /// </summary>
        public static void Initialize()
        {
            // Returning early keeps the instances that are already registered with MessageTag.
            if (_initialized) return;
            Result = new SystemTag(SystemTagId.Result, TransferType.Dictionary);
            ResultCode = new SystemTag(SystemTagId.ResultCode, TransferType.Integer);

            TransferMessage = new SystemTag(SystemTagId.TransferMessage, TransferType.Dictionary);
            TransferTokenId = new SystemTag(SystemTagId.TransferTokenId, TransferType.String);
            TransferData = new SystemTag(SystemTagId.TransferData, TransferType.Binary);

            SequenceMessage = new SystemTag(SystemTagId.SequenceMessage, TransferType.Dictionary);
            SequenceCount = new SystemTag(SystemTagId.SequenceCount, TransferType.Integer);
            SequenceIndex = new SystemTag(SystemTagId.SequenceIndex, TransferType.Integer);
            SequenceData = new SystemTag(SystemTagId.SequenceData, TransferType.Binary);

            EchoToken = new SystemTag(SystemTagId.EchoToken, TransferType.String);
            Echo = new SystemTag(SystemTagId.Echo, TransferType.Dictionary);
            EchoResult = new SystemTag(SystemTagId.EchoResult, TransferType.Dictionary);
            _initialized = true;
        }
    }
}
