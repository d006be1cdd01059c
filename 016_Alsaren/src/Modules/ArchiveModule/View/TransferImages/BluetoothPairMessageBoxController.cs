/*
 * Drives a message box that pairs one Bluetooth device. The action runs the authenticator's
 * pairing, and each authentication request it raises is answered from this class by showing text
 * and buttons, then blocking on a wait event until a button command sets it. PairStarted and
 * PairFinished record which device is being paired, so requests for any other device are rejected.
 * View state changes are marshalled to Dispatcher, which must be assigned before the action runs.
 * Dispose detaches the event handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Modules.ArchiveModule.Exporters;

namespace Alsaren.Modules.ArchiveModule.View.TransferImages {
	/// <summary>
	/// The explicit interface members give the view read-only access, while the public setters
	/// raise the change events.
	/// </summary>
	internal class BluetoothPairMessageBoxController : IActionMessageBoxController, IDisposable {
		#region Fields and Constants
		/// <summary>
		/// _accept and _ok are set by the Accept and OK commands just before the wait event is
		/// signalled. They are read after the wait and cleared by ResetFlags.
		/// </summary>
		private bool _accept;
		private readonly ButtonCommand _acceptCommand;
		private readonly BluetoothAuthenicator _authenicator;
		private readonly ButtonCommand _cancelCommand;
		private readonly NotificationList<ButtonCommand> _commands;
		private readonly ButtonCommand _declineCommand;
		private readonly BluetoothDevice _device;
		/// <summary>
		/// Holds the device between PairStarted and PairFinished, and is null at any other time.
		/// </summary>
		private BluetoothDevice _pairingDevice;
		private string _info;
		private string _input;
		private bool _ok;
		private readonly ButtonCommand _okCommand;
		/// <summary>
		/// This is a manual-reset event, so it stays signalled until ResetFlags calls Reset.
		/// Without that reset, a later wait would return at once.
		/// </summary>
		private readonly ManualResetEvent _operationWaitEvent;
		private bool _showInput;
		private string _title;
		/// <summary>
		/// Number of decimal digits in a generated legacy PIN.
		/// </summary>
		private const int AuthenticationCodeLength = 6;
		#endregion
		#region Events
		public event EventHandler Closed;
		public event EventHandler<CollectionChangedArgs<ButtonCommand>> CommandsChanged;
		public event EventHandler InfoChanged;
		public event EventHandler InputChanged;
		public event EventHandler ShowInputChanged;
		public event EventHandler TitleChanged;
		#endregion
		#region Properties
		public Action Action { get; private set; }
		public Dispatcher Dispatcher { get; set; }
		Action IActionMessageBoxController.Action {
			get { return Action; }
		}
		IReadableList<ButtonCommand> IActionMessageBoxController.Commands {
			get { return _commands; }
		}
		string IActionMessageBoxController.Info {
			get { return _info; }
		}
		bool IActionMessageBoxController.ShowInput {
			get { return _showInput; }
		}
		string IActionMessageBoxController.Title {
			get { return _title; }
		}
		/// <summary>
		/// Info, Input, ShowInput and Title raise their event only when the value actually changes,
		/// so assigning the same value twice notifies once.
		/// </summary>
		public string Info {
			get { return _info; }
			set {
				if (_info != value) {
					_info = value;
					OnInfoChanged();
				}
			}
		}
		public string Input {
			get { return _input; }
			set {
				if (_input != value) {
					_input = value;
					OnInputChanged();
				}
			}
		}
		public bool ShowInput {
			get { return _showInput; }
			set {
				if (_showInput != value) {
					_showInput = value;
					OnShowInputChanged();
				}
			}
		}
		public bool Success { get; private set; }
		public string Title {
			get { return _title; }
			set {
				if (_title != value) {
					_title = value;
					OnTitleChanged();
				}
			}
		}
		#endregion
		#region Constructors
		/// <summary>
		/// Subscribes to the authenticator's events, so Dispose must run to detach them. The four
		/// commands are created here, but the list starts empty until a prompt adds some.
		/// </summary>
		public BluetoothPairMessageBoxController(BluetoothDevice device, BluetoothAuthenicator authenicator) {
			Success = false;
			_device = device;
			_authenicator = authenicator;
			_authenicator.Authentication += OnAuthentication;
			_authenicator.PairStarted += OnBluetoothPairStarted;
			_authenicator.PairFinished += OnBluetoothPairFinished;
			_operationWaitEvent = new ManualResetEvent(false);

			Action = PairAction;

			_commands = new NotificationList<ButtonCommand>(CollectionChangedCallback, 4);

			ShowInput = false;

			_acceptCommand = new ButtonCommand("Accept", OnAcceptExecuted);
			_declineCommand = new ButtonCommand("Decline", OnDeclineExecuted);
			_okCommand = new ButtonCommand("OK", OnOkExecuted);
			_cancelCommand = new ButtonCommand("Cancel", OnCancelExecuted);
		}
		#endregion
		#region Methods
		private void OnBluetoothPairStarted(object sender, BluetoothPairingEventArgs e) {
			_pairingDevice = e.Device;
		}

		private void OnBluetoothPairFinished(object sender, BluetoothPairingEventArgs e) {
			_pairingDevice = null;
		}

		protected virtual void OnInfoChanged() {
			var handler = InfoChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		protected virtual void OnTitleChanged() {
			var handler = TitleChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		protected virtual void OnInputChanged() {
			var handler = InputChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		protected virtual void OnShowInputChanged() {
			var handler = ShowInputChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		protected virtual void OnClosed() {
			var handler = Closed;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		protected virtual void OnCommandsChanged(CollectionChangedArgs<ButtonCommand> e) {
			var handler = CommandsChanged;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// Clears the previous answers, buttons and input box, and unsignals the event. When called
		/// off the dispatcher thread, the button and input changes are only queued.
		/// </summary>
		private void ResetFlags() {
			_accept = false;
			_ok = false;
			ClearCommands();
			UpdateShowInput(false);
			_operationWaitEvent.Reset();
		}

		/// <summary>
		/// A timeout of 0 waits forever. Because the WaitOne result is ignored, an expired timeout
		/// returns with the answer flags still false.
		/// </summary>
		private void WaitForOperationDone(int timeout = 0) {
			if (timeout == 0) {
				_operationWaitEvent.WaitOne();
			} else {
				_operationWaitEvent.WaitOne(timeout);
			}
		}
		#endregion
		#region Commands actions
		/// <summary>
		/// Cancel and Decline only release the wait. The flags stay false, which the handler reads
		/// as a refusal.
		/// </summary>
		private void OnCancelExecuted(object o) {
			_operationWaitEvent.Set();
		}

		private void OnOkExecuted(object o) {
			_ok = true;
			_operationWaitEvent.Set();
		}

		private void OnDeclineExecuted(object o) {
			_operationWaitEvent.Set();
		}

		private void OnAcceptExecuted(object o) {
			_accept = true;
			_operationWaitEvent.Set();
		}
		#endregion

		#region Authentication action
		/// <summary>
		/// Handles a request only for the device recorded by PairStarted, matched on address, and
		/// logs and ignores anything else. Methods that match no branch leave Confirm unset.
		/// </summary>
		private void OnAuthentication(object sender, BluetoothAuthenticationEventArgs e) {
			if (_pairingDevice == null || _pairingDevice.DeviceAddress != e.Device.DeviceAddress) {
				Logger.WriteLineError("Bluetooth authentication device mismatch");
				return;
			}
			var authenticator = sender as BluetoothAuthenicator;
			// Resetting first keeps a signal left over from an earlier prompt, or from PairAction,
			// from ending this wait immediately.
			ResetFlags();
			try {
				if (e.AuthenticationMethod == BluetoothAuthenticationMethodEnum.LegacyPinPresent) {
					var str = new StringBuilder();
					using (var rng = new RNGCryptoServiceProvider()) {
						var buffer = new byte[1];
						// Rejection sampling: a byte of 250 to 255 is redrawn, so 0 to 249 maps
						// evenly onto digits 0 to 9, giving 25 values each. For example, byte 137
						// gives digit 7.
						for (int i = 0; i < AuthenticationCodeLength; i++) {
							do {
								rng.GetBytes(buffer);
							} while (buffer[0] >= 250);
							str.Append(buffer[0] % 10);
						}
					}
					e.Pin = str.ToString();
					var info = TranslateHelper.Translate("PleaseInputPairCodeInRemoteDevice");
					var formatedInfo = string.Format(info, e.Pin);
					UpdateInfo(formatedInfo);
					// Confirms without waiting for a button, because the user types the shown PIN
					// on the remote device.
					e.Confirm = true;
				} else {
					if (e.JustWorksNumericComparison.HasValue &&
						e.JustWorksNumericComparison.Value &&
						e.AuthenticationMethod == BluetoothAuthenticationMethodEnum.ConfirmOnly) {
						var info = TranslateHelper.Translate("PairNeedConfirm");
						var formatedInfo = string.Format(info, _device.DeviceName);
						UpdateInfo(formatedInfo);
						UpdateCommands(new List<ButtonCommand> { _acceptCommand, _declineCommand }, null);

						// Blocks the thread that raised the event until Accept or Decline is
						// pressed.
						WaitForOperationDone();

						e.Confirm = _accept;
						// If the sender is not a BluetoothAuthenicator, the pairing text is shown
						// on accept alone, without checking Pairing.
						if (authenticator != null) {
							if (authenticator.Pairing && _accept) {
                                UpdateInfo(TranslateHelper.Translate("BluetoothPairring"));
							}
						} else if (_accept)
                            UpdateInfo(TranslateHelper.Translate("BluetoothPairring"));
					} else if ((!e.JustWorksNumericComparison.HasValue ||
							!e.JustWorksNumericComparison.Value) &&
							e.AuthenticationMethod == BluetoothAuthenticationMethodEnum.ConfirmOnly) {
						var info = TranslateHelper.Translate("PairWithCode");
						var formatedInfo = string.Format(info, _device.DeviceName, e.NumberOrPasskey);
						UpdateInfo(formatedInfo);

                        UpdateCommands(new List<ButtonCommand> { _acceptCommand, _declineCommand }, null);
						WaitForOperationDone();
						e.Confirm = _accept;
						if (authenticator != null) {
							if (authenticator.Pairing && _accept) {
                               UpdateInfo(TranslateHelper.Translate("BluetoothPairring"));
							}
							} else if (_accept)
                            UpdateInfo(TranslateHelper.Translate("BluetoothPairring"));
					} else if (e.AuthenticationMethod == BluetoothAuthenticationMethodEnum.LegacyPinNotPresent) {
						var info = TranslateHelper.Translate("PleaseInputPairCodeInRemoteDevice");
						var formatedInfo = string.Format(info, e.NumberOrPasskey);
						UpdateInfo(formatedInfo);
						e.Confirm = true;
					} else if (e.AuthenticationMethod == BluetoothAuthenticationMethodEnum.PasskeyNotificationInput) {
						var info = TranslateHelper.Translate("PleaseInputPairCodeSeenInRemoteDeviceAndConfirm");
						UpdateInfo(info);
						UpdateShowInput(true);
						UpdateCommands(new List<ButtonCommand> { _okCommand, _cancelCommand }, null);
						WaitForOperationDone();
						if (_ok) {
							int result;
							if (int.TryParse(_input, out result)) {
								e.ResponseNumberOrPasskey = result;
								e.Confirm = true;
							} else {
								e.Confirm = false;
							}
						} else {
							e.Confirm = false;
						}
					}
				}
			}
            finally
            {
                // Runs even if a branch throws, so the buttons and input box never outlive the
                // request.
                ResetFlags();
            }
		}
		#endregion
		#region Pair action
		/// <summary>
		/// Shows the start prompt and title, then pairs with the timeout from settings, defaulting
		/// to "60". A non-numeric setting makes Convert throw, which is logged before closing.
		/// </summary>
		private void PairAction() {
            var prompt = TranslateHelper.Translate("StartToPairBluetooth");
			var info = string.Format(prompt, _device.DeviceName);
            UpdateInfo(info, TranslateHelper.Translate("BluetoothPair"));
			try {
				var pairTimeout = Convert.ToInt32(ResourceManager.AppSettings("Bluetooth", "BluetoothPairTimeout", "60"));
				var result = _authenicator.Pair(_device, pairTimeout);
				// Releases any authentication handler still blocked once Pair returns. Its flags
				// are left as they were.
				_operationWaitEvent.Set();
				// Leaves only OK. Removal runs before addition, and a command missing from the
				// list is skipped.
				UpdateCommands(new List<ButtonCommand> { _okCommand }, new List<ButtonCommand> { _acceptCommand, _declineCommand, _cancelCommand });
				// Success is true only for Succeed. Results outside the four cases leave the start
				// prompt showing.
				Success = result == PairResult.Succeed;
				switch (result) {
					case PairResult.Succeed:
						prompt = TranslateHelper.Translate("PairSucceed");
						UpdateInfo(string.Format(prompt, _device.DeviceName));
						break;
					case PairResult.Failed:
						prompt = TranslateHelper.Translate("PairFailed");
						UpdateInfo(string.Format(prompt, _device.DeviceName));
						break;
					case PairResult.Timeout:
						prompt = TranslateHelper.Translate("PairTimeout");
						UpdateInfo(string.Format(prompt, _device.DeviceName));
						break;
					case PairResult.Cancelled:
						prompt = TranslateHelper.Translate("PairCancelled");
						UpdateInfo(string.Format(prompt, _device.DeviceName));
						break;
				}
				// Adding OK again has no effect if it is already present, because UpdateCommands
				// skips duplicates.
				UpdateCommands(new List<ButtonCommand> { _okCommand }, null);
				// Keeps the result visible for one second before Close.
				Thread.Sleep(1000);
			} catch (Exception e) {
				Logger.WriteLineError("Pairing error {0}", e.Message);
			} finally {
				// Raised on success, on any PairResult and on an exception alike.
				Close();
			}
		}
		#endregion
		#region Update View
		/// <summary>
		/// On the dispatcher thread it assigns directly. Otherwise it queues the same call at
		/// Background priority and returns at once, so the text may change after later code has
		/// run. A null or empty title leaves Title unchanged.
		/// </summary>
		private void UpdateInfo(string info, string title = null) {
			if (Dispatcher.CheckAccess()) {
				if (!String.IsNullOrEmpty(title)) {
					Title = title;
				}
				Info = info;
			} else {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<string, string>(UpdateInfo), info, title);
			}
		}

		private void UpdateShowInput(bool showInput) {
			if (Dispatcher.CheckAccess()) {
				ShowInput = showInput;
			} else {
				Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<bool>(UpdateShowInput), showInput);
			}
		}

		private void ClearCommands() {
			if (Dispatcher.CheckAccess()) {
				_commands.Clear();
			} else {
				Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(ClearCommands));
			}
		}

		/// <summary>
		/// The Contains checks keep each command in the list at most once. Passing {OK} while OK is
		/// present changes nothing.
		/// </summary>
		private void UpdateCommands(List<ButtonCommand> addedCommands, List<ButtonCommand> removedCommands) {
			if (Dispatcher.CheckAccess()) {
				if (removedCommands != null) {
					foreach (var command in removedCommands) {
						if (_commands.Contains(command))
							_commands.Remove(command);
					}
				}
				if (addedCommands != null) {
					foreach (var command in addedCommands) {
						if (!_commands.Contains(command))
							_commands.Add(command);
					}
				}
			} else {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<List<ButtonCommand>, List<ButtonCommand>>(UpdateCommands), addedCommands, removedCommands);
			}
		}

		/// <summary>
		/// Posts at the default priority, which is higher than Background, so it may run before
		/// queued Background updates.
		/// </summary>
		private void Close() {
			if (Dispatcher.CheckAccess()) {
				OnClosed();
			} else {
				Dispatcher.BeginInvoke(new Action(Close));
			}
		}
		#endregion
		#region CollectionChangedCallback
		/// <summary>
		/// Forwards the list's change notifications to CommandsChanged subscribers.
		/// </summary>
		private void CollectionChangedCallback(object sender, CollectionChangedArgs<ButtonCommand> e) {
			OnCommandsChanged(e);
		}
		#endregion

		#region IDisposable
		/// <summary>
		/// Only detaches the three authenticator handlers.
		/// </summary>
		public void Dispose() {
			if (_authenicator != null) {
				_authenicator.Authentication -= OnAuthentication;
				_authenicator.PairStarted -= OnBluetoothPairStarted;
				_authenicator.PairFinished -= OnBluetoothPairFinished;
			}
		}
		#endregion
	}
}
