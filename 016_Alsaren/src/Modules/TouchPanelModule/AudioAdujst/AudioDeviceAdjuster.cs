namespace Alsaren.Modules.TouchPanelModule.AudioAdujst
{
	using System;
	using System.Runtime.InteropServices;
	using Alsaren.Infrastructure;

	// The audio device adjuster singleton is the singleton which encapsulating Windows mixer device interface. It 
	// provides the interface to adjust audio device components.

	/// <summary>
	/// IAudioDeviceAdjuster supply interface to adjust volume and associated audio device.
	/// </summary>
	public class AudioDeviceAdjuster
	{
		/// <summary>
		/// Stays null when no default render endpoint is found or the enumerator cannot be
		/// obtained; every public member checks for that case.
		/// </summary>
		private readonly IAudioEndpointVolume _audioEndpointVolume;
		/// <summary>
		/// Kept in a field so the callback registered with the endpoint stays reachable for as long
		/// as this adjuster lives.
		/// </summary>
		private readonly AudioEndpointVolumeCallback _audioEndpointVolumeCallback;

		/// <summary>
		/// Event would be fired after windows audio session volume changed.
		/// </summary>
		public event EventHandler AudioVolumeChanged;

		/// <summary>
		/// Created eagerly. Because the constructor rethrows any failure as COMException, the first
		/// access to Instance then fails with a TypeInitializationException.
		/// </summary>
		private static readonly AudioDeviceAdjuster Singleton = new AudioDeviceAdjuster();

		/// <summary>
		/// Indicate adjust adapter available.
		/// </summary>
		public bool IsAudioEnable
		{
			get { return _audioEndpointVolume != null; }
		}

		/// <summary>
		/// Provide only one adapter for entire system.
		/// </summary>
		public static AudioDeviceAdjuster Instance { get { return Singleton; } }

		private AudioDeviceAdjuster()
		{
			try
			{
				var audioDeviceEnumerator = new MMDeviceEnumerator() as IMMDeviceEnumerator; 

				if (audioDeviceEnumerator != null)
				{
					IMMDevice device;
					int result = audioDeviceEnumerator.GetDefaultAudioEndpoint(EDataFlow.ERender, ERole.EMultimedia,
						out device);

					// A negative HRESULT means there is no default output device. The adjuster is
					// then built without volume control instead of throwing.
					if (result >= 0)
					{
						object obj;
						Guid guid = typeof(IAudioEndpointVolume).GUID;
						Marshal.ThrowExceptionForHR(device.Activate(ref guid, CLSCTX.ALL, IntPtr.Zero, out obj));

						_audioEndpointVolume = obj as IAudioEndpointVolume;

						if (_audioEndpointVolume == null)
						{
							throw new COMException("fail to get audio endpoint volume");
						}
						else
						{
							_audioEndpointVolumeCallback = new AudioEndpointVolumeCallback(OnAudioVolumeChanged);
							_audioEndpointVolume.RegisterControlChangeNotify(_audioEndpointVolumeCallback);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Every failure, including the explicit one above, leaves here wrapped in this
				// exception.
				throw new COMException("MMDevice can't create", ex);
			}
		}

		/// <summary>
		/// Set volume of windows mixer
		/// </summary>
		/// <param name="volume">range from 0 to 1 </param>
		/// <returns>True if success, false if failed</returns>
		public bool SetVolume(double volume)
		{
			if (IsAudioEnable)
			{
				if (volume < 0 || volume > 1)
				{
					Logger.WriteLineError("Volume out of range");

					return false;
				}
				// An HRESULT >= 0 is success. A failure falls through to the log and false below.
				if (_audioEndpointVolume.SetMasterVolumeLevelScalar((float)volume, Guid.Empty) >= 0)
				{
					return true;
				}
			}
			
			Logger.WriteLineError("AudioEndpointVolume does not exist");

			return false;
		}

		/// <summary>
		/// Get the volume of windows mixer.
		/// </summary>
		/// <returns>range from 0 to 1, -1 if failed</returns>
		public double GetVolume()
		{
			if (IsAudioEnable)
			{
				float vol;
				_audioEndpointVolume.GetMasterVolumeLevelScalar(out vol);
				// Rounded to two decimals, e.g. a scalar of 0.4567 is returned as 0.46.
				return Math.Round(vol, 2);
			}

			Logger.WriteLineError("Fail to get current volume");

			return -1;
		}

		/// <summary>
		/// pNotifyData is not passed on, so handlers must call GetVolume to read the new level.
		/// </summary>
		private void OnAudioVolumeChanged(IntPtr pNotifyData)
		{
			if (AudioVolumeChanged != null)
				AudioVolumeChanged(this, EventArgs.Empty);
		}
	}

	#region implementation idl

	/// <summary>
	/// Field order matches the native BLOB: length, then data pointer. Only marshaling assigns the
	/// fields, hence warning 649 is suppressed.
	/// </summary>
	internal struct Blob
	{
		#pragma warning disable 649
		public int Length;
		public IntPtr Data;
		#pragma warning restore 649
	}

	internal class AudioEndpointVolumeCallback : IAudioEndpointVolumeCallback
	{
		private readonly Action<IntPtr> _onAudioVolumeChanged;

		public AudioEndpointVolumeCallback(Action<IntPtr> audioVolumeChangedCallback)
		{
			_onAudioVolumeChanged = audioVolumeChangedCallback;
		}

		int IAudioEndpointVolumeCallback.OnNotify(IntPtr pNotifyData)
		{
			if (_onAudioVolumeChanged != null)
			{
				_onAudioVolumeChanged(pNotifyData);
			}

			// Always reports S_OK back to the audio endpoint.
			return 0;
		}
	}	
	#endregion
}
