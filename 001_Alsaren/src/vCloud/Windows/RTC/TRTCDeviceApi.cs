// Stand-in for the RTC library (Alsaren.vCloud.RTC, the wrapper of the TRTC cloud engine: its device
// list and its frame callbacks), which is not in the sources. The engine (ManageLiteAV stand-in)
// reaches no server and opens no device: it lists no camera, microphone or speaker. It stands in the
// client because its frame callbacks hand the client's frame types.
namespace Alsaren.vCloud.RTC
{
    /// <summary>
    /// The cameras, microphones and speakers the RTC engine can use, and the ones it uses.
    /// </summary>
    public static class TRTCDeviceApi
    {
        public static int GetCameraDeviceCount()
        {
            return 0;
        }

        public static string GetCameraDevicePID(int index)
        {
            return string.Empty;
        }

        public static void SetCurrentCameraDevice(string deviceId)
        {
        }

        public static int GetMicDeviceCount()
        {
            return 0;
        }

        public static string GetMicDevicePID(int index)
        {
            return string.Empty;
        }

        public static void SetCurrentMicDevice(string deviceId)
        {
        }

        public static int GetSpeakerDeviceCount()
        {
            return 0;
        }

        public static string GetSpeakerDevicePID(int index)
        {
            return string.Empty;
        }

        public static void SetCurrentSpeakerDevice(string deviceId)
        {
        }
    }
}
