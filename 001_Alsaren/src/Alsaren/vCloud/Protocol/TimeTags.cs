using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per server time field and message; the id comes from TimeTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class TimeTags
    {
        private static bool _initialized = false;

        public static MessageTag GetServerTime { get; private set; }
        public static MessageTag GetServerTimeSuccess { get; private set; }
        public static MessageTag CurrentServerDateTime { get; private set; }

        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                GetServerTime = new TimeTag(TimeTagId.GetServerTime, TransferType.Dictionary);
                GetServerTimeSuccess = new TimeTag(TimeTagId.GetServerTimeSuccess, TransferType.Dictionary);
                CurrentServerDateTime = new TimeTag(TimeTagId.CurrentServerDateTime, TransferType.DateTime);

                _initialized = true;
            }
        }
    }

    internal class TimeTag : MessageTag
    {
        public TimeTag(TimeTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
