/*
 * Keeps Windows connection sharing running from the adapter that holds the default route to a
 * local inner adapter. At construction it refreshes every adapter and picks the inner one: a wired
 * adapter whose description contains "usb", or else one whose description ends in "#2". It then
 * shares once and subscribes to adapter-list changes, per-adapter status changes and the share
 * helper's status callback. The adapter events lead to UpdateNetworkShare, which asks route.exe
 * for the default-route interface IP, maps that IP to an adapter as OutSideNetwork, and starts
 * sharing only when the IP differs from the current OutSideNetwork address. The first failed share
 * of an instance starts one round of up to five background retries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common;
using Alsaren.vCloud.Common.Client;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;

namespace vCloud.Windows.CartSystem
{
	public class InternetConnectManager : IInternetConnectManager, Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.IClientManager, System.IDisposable
	{
		/// <summary>
		/// Taken from the application's manager registry in the constructor; its
		/// NetworkInterfaceInfos list is the only source of adapters for every lookup below.
		/// </summary>
		private readonly vCloud.Windows.CartSystem.Network.ManagedNetwork.INetworkManager _networkManager;

		/// <summary>
		/// Set on the first ShareFail and never cleared, so each instance runs at most one retry
		/// round, and every later status event is ignored.
		/// </summary>
		private bool _retryAttemptAtFirstTime;

		/// <summary>
		/// Adapter that receives the shared connection; it is passed as the second ("home")
		/// argument to the share helper. It may be null, and then ShareNetwork shares nothing.
		/// </summary>
		public vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo InnerNetwork
		{
			get;
			private set;
		}

		/// <summary>
		/// Adapter whose IP matches the default route's interface; it is passed as the first
		/// ("shared") argument. UpdateNetworkShare sets it to null when no outside IP can be read.
		/// </summary>
		public vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo OutSideNetwork
		{
			get;
			private set;
		}

		/// <summary>
		/// Serializes UpdateNetworkShare, which runs from the constructor, adapter events and
		/// CheckOutSideIpThread's background task.
		/// </summary>
		private readonly object _locker = new object();

		public InternetConnectManager()
		{
			_networkManager = Alsaren.vCloud.Common.Client.Shared.Managers.AppManager.Instance.GetManager<vCloud.Windows.CartSystem.Network.ManagedNetwork.INetworkManager>();
			// Initialize runs before the event subscriptions below, so list changes raised while
			// it runs are not handled.
			Initialize();
			_networkManager.NetworkInterfaceInfoListChanged += new System.EventHandler<Alsaren.Infrastructure.Collections.CollectionChangedArgs<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo>>(NetworkInterfaceConfigListChanged);
			InternetShareHelper.ShareStatusChanged += new System.EventHandler<ShareNetworkState>(OnShareStatusChanged);
		}

		private void OnShareStatusChanged(object sender, ShareNetworkState e)
		{
			int isDoingRetryAttemptCount;
			// The flag is checked and set without a lock; the guard relies on the first failure
			// arriving before any second one.
			if (_retryAttemptAtFirstTime)
			{
				return;
			}
			if (e == ShareNetworkState.ShareFail)
			{
				_retryAttemptAtFirstTime = true;
				isDoingRetryAttemptCount = 0;
				// The loop runs on a pool thread and takes about five seconds per attempt, so at
				// most five attempts take about 25 seconds. The counter is a captured local and is
				// not shared with any other round.
				System.Threading.Tasks.Task.Run(new System.Action(() => {
					do
					{
						// The helper call only queues the share; the pause below gives it time to
						// finish and update the static ShareState before that state is read. The
						// ShareStatusChanged events raised by these attempts return at once
						// because the flag is already set.
						InternetShareHelper.EnableInternetShareAsync(OutSideNetwork?.Id, InnerNetwork?.Id);
						System.Threading.Thread.Sleep(5000);
						if (InternetShareHelper.ShareState == ShareNetworkState.ShareSuccess)
						{
							Alsaren.IUS.Common.Log.Logger.WriteLineInfo("Retry attempt is broke,since retry success ");
							return;
						}
						int currentCount = isDoingRetryAttemptCount;
						isDoingRetryAttemptCount = currentCount + 1;
					}
					while (isDoingRetryAttemptCount < 5);
					// After five attempts without ShareSuccess the round ends, and no further
					// retry is ever scheduled for this instance.
					Alsaren.IUS.Common.Log.Logger.WriteLineInfo("Retry attempt is broke,since timeout");
					return;
				}));
			}
		}

		private void Initialize()
		{
			try
			{
				// Refreshes address data on every adapter first, so the IP comparisons in
				// UpdateNetworkShare see current values.
				System.Linq.Enumerable.ToList<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo>(_networkManager.NetworkInterfaceInfos).ForEach(new System.Action<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo>((vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo m) => {
					m.UpdateAddressInfo(true);
					return;
				}));
				// The lowercase comparison makes "USB" and "usb" both match; a wireless adapter is
				// never chosen even when its description contains the text.
				InnerNetwork = System.Linq.Enumerable.FirstOrDefault<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo>(_networkManager.NetworkInterfaceInfos, new System.Func<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo, bool>((vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo m) => {
					return !(m is vCloud.Windows.CartSystem.Network.ManagedNetwork.WirelessInterfaceInfo) && m.Description.ToLower().Contains("usb");
				}));
				if (InnerNetwork != null)
				{
					Alsaren.IUS.Common.Log.Logger.WriteLineInfo("set inner network: " + InnerNetwork.Description + "-" + InnerNetwork.MacAddress + "-" + InnerNetwork.IpAddress.Value);
				}
				else
				{
					// Fallback only used at start-up; when adapters are added later, only the USB
					// rule is applied.
					InnerNetwork = System.Linq.Enumerable.FirstOrDefault<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo>(_networkManager.NetworkInterfaceInfos, new System.Func<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo, bool>((vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo c) => {
						return c.Description.EndsWith("#2");
					}));
					if (InnerNetwork != null)
					{
						Alsaren.IUS.Common.Log.Logger.WriteLineInfo("set inner network success: " + InnerNetwork.Description + "-" + InnerNetwork.MacAddress + "-" + InnerNetwork.IpAddress.Value);
					}
					else
					{
						Alsaren.IUS.Common.Log.Logger.WriteLineError("can not find share network interface!");
					}
				}
				// An exception in any step above skips both this share and the subscriptions
				// below; it is only logged, and the constructor still subscribes to the list and
				// share events.
				UpdateNetworkShare(true);
				// The inner adapter gets no status handler, so its connect or disconnect never
				// triggers a share update; the comparison is by reference.
				foreach (vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo networkInterface in System.Linq.Enumerable.Where<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo>(_networkManager.NetworkInterfaceInfos, new System.Func<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo, bool>((vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo m) => {
					return !((object)m == (object)InnerNetwork);
				})))
				{
					networkInterface.OperationStatusChanged += new System.EventHandler<Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus>(OnOperationStatusChanged);
				}
			}
			catch (System.Exception ex)
			{
				Alsaren.IUS.Common.Log.Logger.WriteLineError(string.Format("InitializeNetwork {0}", ex));
			}
		}

		/// <summary>
		/// Keeps InnerNetwork and the status subscriptions in step with the adapter list, then
		/// re-evaluates sharing once after all removed and added items are handled.
		/// </summary>
		private void NetworkInterfaceConfigListChanged(object sender, Alsaren.Infrastructure.Collections.CollectionChangedArgs<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo> args)
		{
			Alsaren.IUS.Common.Log.Logger.WriteLineInfo("Network interface config list changed");
			foreach (vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo removedItem in args.RemovedItems)
			{
				// The inner adapter is only forgotten: it was never subscribed, and it is not
				// disposed here.
				if (removedItem.Equals(InnerNetwork))
				{
					InnerNetwork = null;
				}
				else
				{
					// Removing a newly created delegate works because delegates with the same
					// target and method compare equal.
					removedItem.OperationStatusChanged -= new System.EventHandler<Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus>(OnOperationStatusChanged);
					removedItem.Dispose();
				}
			}
			foreach (vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo addedItem in args.AddedItems)
			{
				// A USB adapter becomes inner only when no inner adapter is set; a second USB
				// adapter is treated like any other adapter and subscribed.
				if (!(addedItem is vCloud.Windows.CartSystem.Network.ManagedNetwork.WirelessInterfaceInfo) && addedItem.Description.ToLower().Contains("usb") && InnerNetwork == null)
				{
					InnerNetwork = addedItem;
					OutSideNetwork = null;
				}
				else
				{
					addedItem.OperationStatusChanged += new System.EventHandler<Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus>(OnOperationStatusChanged);
				}
			}
			UpdateNetworkShare(true);
		}

		/// <summary>
		/// Connected starts a background poll because a newly connected adapter may not have a
		/// default route yet. A wired Disconnected updates at once, so the share moves to another
		/// route or OutSideNetwork is cleared. A wireless Disconnected is ignored.
		/// </summary>
		private void OnOperationStatusChanged(object sender, Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus e)
		{
			Alsaren.IUS.Common.Log.Logger.WriteLineInfo(string.Format("Operation Status Changed:{0}", e));
			if (e == Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus.Connected)
			{
				CheckOutSideIpThread();
				return;
			}
			if (!(sender is vCloud.Windows.CartSystem.Network.ManagedNetwork.WirelessInterfaceInfo) && e == Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus.Disconnected)
			{
				UpdateNetworkShare(true);
			}
		}

		private void CheckOutSideIpThread()
		{
			System.Threading.Tasks.Task.Run(new System.Action(() => {
				int tryCount = 0;
				// Waits 1 s, then 2 s, and so on up to 20 s, about 210 seconds in all, and stops
				// at the first non-empty IP. An exception still uses up an attempt because
				// tryCount is increased before the call.
				while (tryCount < 20)
				{
					try
					{
						tryCount++;
						System.Threading.Thread.Sleep(tryCount * 1000);
						if (string.IsNullOrEmpty(GetOutSideIPAddress()))
						{
							Alsaren.IUS.Common.Log.Logger.WriteLineError(string.Format("Try Get Out Side Ip Error:{0}", tryCount));
						}
						else
						{
							UpdateNetworkShare(true);
							break;
						}
					}
					catch (System.Exception ex)
					{
						Alsaren.IUS.Common.Log.Logger.WriteLineError(string.Format("CheckOutSideIp Error:{0}", ex));
					}
				}
				return;
			}));
		}

		/// <summary>
		/// Returns the interface IP of the default route with the lowest metric, or an empty string
		/// when there is no such route or any step throws.
		/// </summary>
		private string GetOutSideIPAddress()
		{
			try
			{
				Alsaren.IUS.Common.Log.Logger.WriteLineInfo("get internet connection ip...");
				using (System.Diagnostics.Process process = new System.Diagnostics.Process())
				{
					System.Diagnostics.ProcessStartInfo startInfo = process.StartInfo;
					startInfo.FileName = "route.exe";
					startInfo.Arguments = "print 0.0.0.0";
					startInfo.UseShellExecute = false;
					startInfo.RedirectStandardOutput = true;
					startInfo.CreateNoWindow = true;
					process.Start();
					System.Collections.Generic.List<string> routeLines = new System.Collections.Generic.List<string>();
					System.Linq.IOrderedEnumerable<string> orderedLines;
					using (System.IO.StreamReader reader = process.StandardOutput)
					{
						string line;
						while ((line = reader.ReadLine()) != null)
						{
							// A default-route row has five fields: destination, netmask, gateway,
							// interface and metric. Requiring exactly five fields skips rows of
							// any other shape.
							if (line.StartsWith("          0.0.0.0") && line.Split(new char[]
							{
								' '
							}, System.StringSplitOptions.RemoveEmptyEntries).Length == 5)
							{
								routeLines.Add(line);
							}
							// Only the first two matching rows are compared, so a third default
							// route is never considered.
							if (routeLines.Count == 2)
							{
								break;
							}
						}
					}
					// The fifth column is the metric, so the route with the lowest metric wins.
					// The metrics are compared as numbers, so "5" sorts before "25".
					orderedLines = System.Linq.Enumerable.OrderBy<string, int>(routeLines, new System.Func<string, int>((string m) => {
						// A metric that does not parse sorts last as int.MaxValue. For example,
						// rows with metrics 25 and 5 give the row with 5 first.
						int metric;
						return int.TryParse(m.Split(new char[]
						{
							' '
						}, System.StringSplitOptions.RemoveEmptyEntries)[4], out metric) ? metric : int.MaxValue;
					}));
					if (System.Linq.Enumerable.Any<string>(orderedLines))
					{
						// The fourth field of the winning row is the interface address that is
						// returned.
						return System.Linq.Enumerable.ElementAt<string>(orderedLines, 0).Split(new char[]
						{
							' '
						}, System.StringSplitOptions.RemoveEmptyEntries)[3];
					}
				}
			}
			catch
			{
				return string.Empty;
			}
			return string.Empty;
		}

		/// <summary>
		/// Compares the current default-route IP with OutSideNetwork and re-shares only on a
		/// change. It holds _locker throughout, including the route.exe call.
		/// </summary>
		private void UpdateNetworkShare(bool disableShare = true)
		{
			lock (_locker)
			{
				try
				{
					Alsaren.IUS.Common.Log.Logger.WriteLineInfo("Begin UpdateNetworkShare");
					string outsideIp = GetOutSideIPAddress();
					Alsaren.IUS.Common.Log.Logger.WriteLineInfo("OutsideIP:" + outsideIp);
					if (string.IsNullOrWhiteSpace(outsideIp))
					{
						Alsaren.IUS.Common.Log.Logger.WriteLineError("Can not get outside ip");
						OutSideNetwork = null;
						return;
					}
					else
					{
						// When the IP is unchanged, sharing is not restarted, even if the inner
						// adapter changed; callers that need a re-share clear OutSideNetwork
						// first.
						if (OutSideNetwork?.IpAddress.Value == outsideIp)
						{
							Alsaren.IUS.Common.Log.Logger.WriteLineInfo("OutSideNetworkInfo:" + OutSideNetwork?.ToString());
							return;
						}
						else
						{
							// An adapter matches on either its DefaultValue or its current Value
							// address.
							OutSideNetwork = System.Linq.Enumerable.FirstOrDefault<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo>(_networkManager.NetworkInterfaceInfos, new System.Func<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo, bool>((vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo x) => {
								return x.IpAddress.DefaultValue.Equals(outsideIp) || x.IpAddress.Value.Equals(outsideIp);
							}));
							if (OutSideNetwork != null)
							{
								Alsaren.IUS.Common.Log.Logger.WriteLineInfo("NetworkInfo:" + OutSideNetwork.ToString());
								ShareNetwork(disableShare);
							}
							else
							{
								Alsaren.IUS.Common.Log.Logger.WriteLineError("get outside ip but networkinterface not updated");
								// The adapter data may be older than the route table, so every
								// adapter is refreshed and the lookup is tried once more.
								foreach (vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo networkInterface in _networkManager.NetworkInterfaceInfos)
								{
									networkInterface.UpdateAddressInfo(false);
								}
								OutSideNetwork = System.Linq.Enumerable.FirstOrDefault<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo>(_networkManager.NetworkInterfaceInfos, new System.Func<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo, bool>((vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo x) => {
									return x.IpAddress.DefaultValue.Equals(outsideIp) || x.IpAddress.Value.Equals(outsideIp);
								}));
								if (OutSideNetwork != null)
								{
									ShareNetwork(disableShare);
								}
								else
								{
									Alsaren.IUS.Common.Log.Logger.WriteLineError("get outside ip but get networkinterface is failed");
								}
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					Alsaren.IUS.Common.Log.Logger.WriteLineError(string.Format("UpdateNetworkShare failed {0}", ex));
				}
				Alsaren.IUS.Common.Log.Logger.WriteLineInfo("End UpdateNetworkShare");
			}
		}

		/// <summary>
		/// Callers call this only after OutSideNetwork is set, so the log line can read it before
		/// the null check.
		/// </summary>
		private void ShareNetwork(bool disableShare)
		{
			Alsaren.IUS.Common.Log.Logger.WriteLineInfo("set outside network: " + OutSideNetwork.Description + "-" + OutSideNetwork.IpAddress.Value);
			if (InnerNetwork != null && OutSideNetwork != null)
			{
				// The share runs on a pool thread and may finish after this method returns; its
				// result arrives through ShareStatusChanged.
				InternetShareHelper.EnableInternetShareAsync(OutSideNetwork.Id, InnerNetwork.Id);
			}
		}

		/// <summary>
		/// Undoes the subscriptions made in Initialize and NetworkInterfaceConfigListChanged on the
		/// adapters now listed. Removing a handler the inner adapter never had does nothing.
		/// </summary>
		public void Dispose()
		{
			_networkManager.NetworkInterfaceInfoListChanged -= new System.EventHandler<Alsaren.Infrastructure.Collections.CollectionChangedArgs<vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo>>(NetworkInterfaceConfigListChanged);
			foreach (vCloud.Windows.CartSystem.Network.ManagedNetwork.NetworkInterfaceInfo networkInterface in _networkManager.NetworkInterfaceInfos)
			{
				networkInterface.OperationStatusChanged -= new System.EventHandler<Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus>(OnOperationStatusChanged);
			}
		}
	}
}
