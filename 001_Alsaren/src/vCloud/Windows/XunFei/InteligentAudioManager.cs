using System;
using System.CodeDom;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Alsaren.IUS.Common.Log;
using CefSharp;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.XunFeiAudio;
using WebSocket4Net;
using Alsaren.vCloud.XunFeiAudio.InteligentAudioTranslation;
using Alsaren.vCloud.XunFeiAudio.InteligentAudioTranslation.result;

namespace vCloud.Windows.XunFei
{
    /// <summary>
    /// Wraps a speech-recognition SDK object that streams microphone audio over a WebSocket, joins
    /// the recognized words of each reply into one string, reformats punctuation according to the
    /// chosen mode and raises TextMessageArrived with the result.
    /// </summary>
    public class InteligentAudioManager : IInteligentAudioManager
    {
		//语音识别核心
        private IatRecSDK _recSdk;
		
		/// <summary>
		/// Kept so the SystemMIC parameter can be fetched again when its value changes.
		/// </summary>
		private ISystemManager _systemManager;
		private EnumStringParameter _systemMicParameter;
		private string _audioMicId;
		/// <summary>
		/// Set on every StartRecord call and read by FormatMessageAccordingToMode for each
		/// recognized word, so a restart with a new mode changes formatting even when the SDK
		/// object is reused.
		/// </summary>
		private AudioToTextMode _currentAudioToTextMode;
        public event EventHandler<string> TextMessageArrived;

		/// <summary>
		/// The app id goes into the app_id URL parameter; the key and secret are used by
		/// SkyNetAuth.generateAuthUrl to sign the socket URL.
		/// </summary>
		private string _appId = "YOUR_APP_ID";

		private string _apiKey = "YOUR_API_KEY";

		private String _apiSecret = "YOUR_API_SECRET";

		private String semcmdUrl = "http://medaip.iflyhealth.com:1028/semcmd/api/v1/semcmd/parse";

		private String xunFeiAudioWSUrl = "ws://healthai.iflyhealth.com:1028/aimed/v1/saber/iat/ws";

        public InteligentAudioManager()
        {
			_systemManager = AppManager.Instance.GetManager<ISystemManager>();
			_systemMicParameter = _systemManager.GetParameter<EnumStringParameter>("SystemMIC");
			_audioMicId = _systemMicParameter.Value;
			// The subscription lasts for the object's lifetime and is removed in Dispose.
			_systemMicParameter.ValueChanged += OnMicValuedChanged;
        }
		/// <summary>
		/// Only the stored id is refreshed; an SDK object that already exists keeps the mic id it
		/// was built with until StopRecord clears it and the next StartRecord creates a new one.
		/// </summary>
		private void OnMicValuedChanged(object sender, EventArgs e)
		{
			_systemMicParameter = _systemManager.GetParameter<EnumStringParameter>("SystemMIC");
			_audioMicId = _systemMicParameter.Value;
		}
        #region -- 语音输入 --
        /// <summary>
        /// The parameter dictionaries, the new uid and the signed URL are built on every call but
        /// only reach the SDK when it is created, so a repeated call without StopRecord restarts
        /// the existing session with its first settings.
        /// </summary>
        public void StartRecord(AudioToTextMode audioToTextMode = AudioToTextMode.Flat)
        {
			//语音接口参数
			Dictionary<string, Object> URL_COMMON_PARAM = new Dictionary<string, Object>();
			URL_COMMON_PARAM.Add("app_id", _appId);
			_currentAudioToTextMode = audioToTextMode;
			//语音接口参数
			Dictionary<string, Object> DATA_BUSSINESS_PARAM = new Dictionary<string, Object>();
			DATA_BUSSINESS_PARAM.Add("uid", Guid.NewGuid().ToString("N"));
			DATA_BUSSINESS_PARAM.Add("domain", "iat");
			DATA_BUSSINESS_PARAM.Add("language", "zh_cn");
			//语音接口参数
			Dictionary<string, Object> DATA_COMMON_PARAM = new Dictionary<string, Object>();
			DATA_COMMON_PARAM.Add("format", "audio/L16;rate=16000");
			DATA_COMMON_PARAM.Add("encoding", "raw");
			string wsUrl = string.Empty;
			//语音接口参数
			wsUrl = SkyNetAuth.generateAuthUrl(_apiKey, _apiSecret, xunFeiAudioWSUrl);
			if (_recSdk == null)
			{
				_recSdk = new IatRecSDK(URL_COMMON_PARAM, DATA_BUSSINESS_PARAM, DATA_COMMON_PARAM, wsUrl, _audioMicId)
				{
					IsSaveVoice = 1
				};
				// Handlers are attached only when the SDK object is created, so restarting the
				// same object never subscribes them twice.
				_recSdk.MessageReceived += WebSocket_MessageReceived;
				_recSdk.PcmDataBufferAvailableEvent += AudioRecorder_PcmDataBufferAvailable;
			}
			else
			{
				_recSdk.stop();
			}
			_recSdk.start();
		}

		private void WebSocket_MessageReceived(object sender, MessageReceivedEventArgs e)
		{
			try
			{
				if (e != null && !string.IsNullOrEmpty(e.Message))
				{
					ResponseData data = JsonConvert.DeserializeObject<ResponseData>(e.Message);
					// Replies with a nonzero code or no data are ignored silently.
					if (data != null && data.code == 0 && data.data != null)
					{
						Data dataMain = data.data;
						if (dataMain.result != null)
						{
							Result result = dataMain.result;
							if (result.ws != null && result.ws.Length > 0)
							{
								// All candidate words of every word segment are joined in order;
								// the event is raised even when every word was empty, in which
								// case it carries an empty string.
								string messageBack = "";
								foreach (Ws info in result.ws)
								{
									if (info != null && info.cw != null && info.cw.Length > 0)
									{
										foreach (Cw cwNow in info.cw)
										{
											if (cwNow != null && !string.IsNullOrEmpty(cwNow.w))
											{
												messageBack += FormatMessageAccordingToMode(cwNow.w);
											}
										}
									}
								}
								TextMessageArrived?.Invoke(this, messageBack);
							}
							else
							{
								// A result without word segments is only logged, and no text event
								// is raised.
								Logger.WriteLineInfo(e.Message);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Parse or handler errors are logged and swallowed so the SDK's receive callback
				// keeps running.
				Logger.WriteLineError(ex.ToString());
			}
		}

		private string FormatMessageAccordingToMode(string word)
		{
			switch (_currentAudioToTextMode)
			{
				case AudioToTextMode.Flat:
					return word;
				case AudioToTextMode.CommaToSimicolon:
					return CommaToSimicolon(word);
				case AudioToTextMode.FullStopToSimicolonAndLineFeed:
					return FullStopToSimicolonAndLineFeed(word);
				default:
					return word;
			}
		}

		private string CommaToSimicolon(string word)
		{
			// Only one comma style is replaced per word: for "a,b，c" the ASCII commas are replaced
			// and the full-width comma stays.
			if (word.Contains(","))
			{
				return word.Replace(",", TranslateHelper.Translate("Simicolon"));
			}
			else if (word.Contains("，"))
			{
				return word.Replace("，", TranslateHelper.Translate("Simicolon"));
			}
			else
			{
				return word;
			}
		}

		private string FullStopToSimicolonAndLineFeed(string word)
		{
			// As with commas, ASCII full stops take precedence; "a.b" becomes "a;" plus a line
			// break plus "b", and a full-width stop is replaced by a full-width semicolon.
			if (word.Contains("."))
			{
				return word.Replace(".", ";" + Environment.NewLine);
			}
			else if (word.Contains("。"))
			{
				return word.Replace("。", "；" + Environment.NewLine);
			}
			else
			{
				return word;
			}
		}

		/// <summary>
		/// Returns a loudness level from 0 to 10, or 0 for bit depths other than 8 or 16 and for
		/// empty buffers; with 16 bits an odd trailing byte is skipped.
		/// </summary>
		private int calculateVolume(byte[] pcmData, int bit)
		{
			int[] volumeData = null;
			int dataAmount = pcmData.Length;
			if (bit == 8)
			{
				volumeData = new int[dataAmount];
				for (int i = 0; i < dataAmount; i++)
				{
					volumeData[i] = pcmData[i];
				}
			}
			else if (bit == 16)
			{
				volumeData = new int[dataAmount / 2];
				for (int i = 0; i < dataAmount / 2; i++)
				{
					byte firstByte = pcmData[2 * i];
					byte secondByte = pcmData[2 * i + 1];
					int temp;

					if (firstByte < 0)
					{
						temp = firstByte + 256;
					}
					else
					{
						temp = firstByte;
					}
					short blow = (short)temp;

					if (secondByte < 0)
					{
						temp = secondByte + 256;
					}
					else
					{
						temp = secondByte;
					}
					// Samples are little-endian: bytes 0xFF, 0xFF give 65535, which the short cast
					// turns into -1.
					volumeData[i] = (short)(blow + (temp << 8));
				}
			}
			if (volumeData != null && volumeData.Length > 0)
			{
				int[] data = volumeData;
				float squareSum = 0;
				for (int i = 0; i < data.Length; i++)
				{
					squareSum += data[i] * data[i];
				}
				// 一段时间内平均能量
				squareSum /= data.Length;

				// 平均的振幅
				float sum = 0;
				for (dataAmount = 0; dataAmount < data.Length; dataAmount++)
				{
					sum += data[dataAmount];
				}
				sum /= data.Length;

				//计算声音的分贝, 缩小为0-10
				dataAmount = (int)(Math.Pow(2, bit - 1) - 1);
				double dBsum = Math.Sqrt(squareSum - sum * sum);
				// The standard deviation is scaled against full range; for 16 bits a deviation of
				// about 2317 gives 10 * log10(1 + 1), about 3.01, so level 3, and silence gives 0.
				int dBp = (int)(10 * Math.Log10(dBsum * 10 * Math.Sqrt(2) / dataAmount + 1));
				if (dBp < 0)
				{
					dBp = 0;
				}
				if (dBp > 10)
				{
					dBp = 10;
				}
				return dBp;
			}
			else
			{
				return 0;
			}
		}
        private void AudioRecorder_PcmDataBufferAvailable(object sender, Recorder.PcmDataBufferAvailableEventArgs e)
        {
            try
            {
                calculateVolume(e.PcmDataBuffer, 16);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(String.Format("Error happened:{0}", ex));
            }
        }


        public void StopRecord()
        {
            if (_recSdk != null)
            {
                _recSdk.stop();
                // Clearing the reference makes the next StartRecord build a fresh SDK with the
                // current mic id, a new uid and a newly signed URL.
                _recSdk = null;
            }
		}
        #endregion

        public void Dispose()
        {
			if (_recSdk != null)
			{
				// Handlers are removed before StopRecord because StopRecord sets the reference to
				// null.
				_recSdk.MessageReceived -= WebSocket_MessageReceived;
				_recSdk.PcmDataBufferAvailableEvent -= AudioRecorder_PcmDataBufferAvailable;
			}

            StopRecord();

			_systemMicParameter.ValueChanged -= OnMicValuedChanged;
        }
	}
}
