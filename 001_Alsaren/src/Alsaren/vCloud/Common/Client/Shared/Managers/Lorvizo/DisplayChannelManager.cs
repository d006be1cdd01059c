/*
 * Opens, replaces and closes the one current display channel for a piece of exam data at a chosen
 * image quality, and passes on loading and download progress as events. Open requests run on a
 * pool thread and go through ExecuteOpenChannel. Under _createChannelRequestLock it drops a repeat
 * of the last request, syncs the exam cache in the account's DisplayCache folder, creates the
 * channel and keeps it only if it is connected. The CurrentDisplayChannel setter owns the channel:
 * it unhooks and disposes the old one before taking the new one.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo
{
	internal class DisplayChannelManager : ClientManager, IDisplayChannelManager
	{
		private readonly IvCloudClientManager _vCloudClientManager;
		private readonly IPlatformManager     _platformManager;
		private readonly IExamDataManager     _examDataManager;
		private          IDisplayChannel      _currentDisplayChannel;

		public event EventHandler CurrentDisplayChannelChanged;

		public event EventHandler<bool> IsLoagingStateChanged;

		/// <summary>
		/// The current channel's download progress.
		/// </summary>
		public event EventHandler<double> DownloadProgressChanged;

		public IDisplayChannel CurrentDisplayChannel
		{
			get { return _currentDisplayChannel; }
			private set
			{
				// Assigning the instance already held does nothing and raises no event.
				if (!ReferenceEquals(_currentDisplayChannel, value))
				{
					if (_currentDisplayChannel != null)
					{
						_currentDisplayChannel.DownloadProgressChanged -= OnChannelDownloadProgressChanged;
						_currentDisplayChannel.Dispose();
					}

					_currentDisplayChannel = value;
					if (_currentDisplayChannel != null)
					{
						_currentDisplayChannel.DownloadProgressChanged += OnChannelDownloadProgressChanged;
					}

					OnCurrentDisplayChannelChanged();
				}
			}
		}

		/// <summary>
		/// _channelLocker guards swapping in a new channel and the reset in
		/// CloseCurrentDisplayChannelAsync, while _createChannelRequestLock makes whole open
		/// requests run one at a time.
		/// </summary>
		private readonly object _channelLocker = new object();

		private readonly object _createChannelRequestLock = new object();

		public DisplayChannelManager()
		{
			_vCloudClientManager                = AppManager.Instance.GetManager<IvCloudClientManager>();
			_platformManager                    = AppManager.Instance.GetManager<IPlatformManager>();
			_examDataManager                    = AppManager.Instance.GetManager<IExamDataManager>();
		}

		public async Task RequestCreateDisplayChannelAsync(
			ExamData examData,
			ImageQuality imageQuality)
		{
			// The work runs on a pool thread. Errors inside it are logged rather than thrown, so
			// the task completes once the request has been handled or dropped.
			await Task.Run(() => { ExecuteOpenChannel(examData, imageQuality); });
		}

		private ChannelArgs _currentChannelArgs;

		private class ChannelArgs
		{
			public ChannelArgs(ExamData examData, ImageQuality imageQuality)
			{
				this.ExamData = examData;
				this.ImageQuality = imageQuality;
			}
			public ExamData ExamData { get; }
			public ImageQuality ImageQuality { get; }
			/// <summary>
			/// Set when the request got through creation without throwing; a duplicate request
			/// resets the loading state only when this is true.
			/// </summary>
			public bool ChannelCreated { get; set; }
		}

		private void ExecuteOpenChannel(ExamData examData, ImageQuality imageQuality)
		{
			try
			{
				OnIsLoagingStateChanged(true);
				IDisplayChannel displayChannel = null;
				lock (_createChannelRequestLock)
				{
					// ExamData is compared by reference, so an equal but separate object counts as
					// a new request. The return below also skips the loading reset at the end of
					// the method.
					if (_currentChannelArgs != null && ReferenceEquals(_currentChannelArgs.ExamData, examData) && _currentChannelArgs.ImageQuality == imageQuality)
					{
						Logger.WriteLineInfo("CreateDisplayChannel duplicated request cannelled");
						if (_currentChannelArgs.ChannelCreated)
						{
							OnIsLoagingStateChanged(false);
						}
						return;
					}

					// The old channel is disposed and the change event is raised before the new
					// one is built, so listeners briefly see no channel.
					CurrentDisplayChannel = null;
					_currentChannelArgs = new ChannelArgs(examData, imageQuality);
					var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
					var displayCacheFolder =
						System.IO.Path.Combine(this._platformManager.VCloudFolder, localDataManager.AccountId, "DisplayCache");
					try
					{
						// If either call throws, the error is logged, the request record is
						// cleared so the request can be tried again, and displayChannel stays
						// null.
						this._examDataManager.SyncExamDataCache(examData, displayCacheFolder);
						displayChannel = this._vCloudClientManager.Lorvizo.CreateDisplayChannel(examData, imageQuality, displayCacheFolder);
					}
					catch (Exception ex)
					{
						Logger.WriteLineError($" _vCloudClientManager.Lorvizo.CreateDisplayChannel ex:{ex}");
						_currentChannelArgs = null;
					}

					lock (this._channelLocker)
					{
						// A channel that is created but not connected is never made current. It is
						// disposed and the record is cleared so the request can be tried again.
						if (displayChannel != null && displayChannel.IsConnected)
						{
							CurrentDisplayChannel = displayChannel;
						}
						else if (displayChannel != null)
						{
							displayChannel.Dispose();
							_currentChannelArgs = null;
						}
					}

					// Still set when the channel was kept, and also when CreateDisplayChannel
					// returned null without throwing.
					if (_currentChannelArgs != null)
					{
						_currentChannelArgs.ChannelCreated = true;
					}				
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLineError($"ExecuteOpenChannel {ex}");
			}
			OnIsLoagingStateChanged(false);
		}

		public async Task ChangeImageQulityAsync(ImageQuality selectedImageQuality)
		{
			// Reopens the current channel's ExamData at the new quality through the normal open
			// path. With no channel nothing happens, and the same quality is dropped as a
			// duplicate when ExamData is the recorded instance.
			if (this.CurrentDisplayChannel != null)
			{
				var examData = this.CurrentDisplayChannel.ExamData;
				await RequestCreateDisplayChannelAsync(examData, selectedImageQuality);
			}
		}

		protected virtual void OnCurrentDisplayChannelChanged()
		{
			Logger.WriteLineInfo($"OnCurrentDisplayChannelChanged - current:{CurrentDisplayChannel}");
			CurrentDisplayChannelChanged?.Invoke(this, EventArgs.Empty);
		}

		public async Task ClearDisplayCacheAsync()
		{
			await Task.Run(() =>
				{
					var platformManager = this._platformManager;
					var vCloudFolder    = platformManager.VCloudFolder;
					var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
					var accountId        = localDataManager.AccountId;
					var displayCacheFolder = System.IO.Path.Combine(vCloudFolder, accountId, "DisplayCache");
					// Only files directly in the folder are deleted; subfolders stay, and a
					// missing folder is skipped.
					if (System.IO.Directory.Exists(displayCacheFolder))
					{
						var files = System.IO.Directory.GetFiles(displayCacheFolder);
						foreach (var file in files)
						{
							FileHelper.DeleteFile(file);
						}
					}
				});
		}

		public async Task CloseCurrentDisplayChannelAsync()
		{
			await Task.Run(() =>
			{
				lock (_channelLocker)
				{
					// Clearing the record lets the same exam and quality be opened again; the
					// setter disposes any open channel and raises the change event.
					this._currentChannelArgs = null;
					CurrentDisplayChannel = null;
				}
			});
		}

		protected override async void OnDisposeManagedResource()
		{
			base.OnDisposeManagedResource();

			await this.CloseCurrentDisplayChannelAsync();
		}

		private void OnChannelDownloadProgressChanged(object sender, DownloadProgressEventArgs e)
		{
			DownloadProgressChanged?.Invoke(this, e.Progress);
		}

		/// <summary>
		/// The display's images are being stored (true) or done (false): shown as the loading state.
		/// </summary>
		public void SaveLocalImageStatusUpdate(bool isSaving)
		{
			OnIsLoagingStateChanged(isSaving);
		}

		protected virtual void OnIsLoagingStateChanged(bool e)
		{
			this.IsLoagingStateChanged?.Invoke(this, e);
		}
	}
}
