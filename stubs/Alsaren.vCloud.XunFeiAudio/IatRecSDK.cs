// Stand-in for the XunFei dictation client: it records the microphone and streams it to the
// cloud recogniser, whose answers come back as MessageReceived. The recogniser is a cloud
// service, reached with the maker's keys, that is not rebuilt: this stand-in records nothing and
// connects nowhere, so no message and no audio buffer is ever raised.
using System;
using System.Collections.Generic;
using WebSocket4Net;

namespace Alsaren.vCloud.XunFeiAudio
{
    public class IatRecSDK
    {
        public IatRecSDK(Dictionary<string, object> urlCommonParam, Dictionary<string, object> dataBusinessParam, Dictionary<string, object> dataCommonParam, string wsUrl, string micId)
        {
        }

        /// <summary>
        /// 1 keeps the recorded voice.
        /// </summary>
        public int IsSaveVoice { get; set; }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public event EventHandler<Recorder.PcmDataBufferAvailableEventArgs> PcmDataBufferAvailableEvent;

        public void start()
        {
        }

        public void stop()
        {
        }
    }

    /// <summary>
    /// The microphone recorder's PCM buffers.
    /// </summary>
    public class Recorder
    {
        public class PcmDataBufferAvailableEventArgs : EventArgs
        {
            public PcmDataBufferAvailableEventArgs(byte[] pcmDataBuffer)
            {
                PcmDataBuffer = pcmDataBuffer;
            }

            public byte[] PcmDataBuffer { get; }
        }
    }
}

namespace Alsaren.vCloud.XunFeiAudio.InteligentAudioTranslation
{
    /// <summary>
    /// The recogniser's signed address. Signing is the cloud service's sign-in and is not
    /// rebuilt: the address is given back as it is.
    /// </summary>
    public static class SkyNetAuth
    {
        public static string generateAuthUrl(string apiKey, string apiSecret, string url)
        {
            return url;
        }
    }
}

namespace Alsaren.vCloud.XunFeiAudio.InteligentAudioTranslation.result
{
    // The recogniser's answer: words (w) in candidate lists (cw) of word segments (ws).
    public class ResponseData
    {
        public int code { get; set; }

        public Data data { get; set; }
    }

    public class Data
    {
        public Result result { get; set; }
    }

    public class Result
    {
        public Ws[] ws { get; set; }
    }

    public class Ws
    {
        public Cw[] cw { get; set; }
    }

    public class Cw
    {
        public string w { get; set; }
    }
}
