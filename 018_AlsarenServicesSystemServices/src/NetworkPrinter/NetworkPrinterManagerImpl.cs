/*
 * Puts a printer discoverer and a driver installer behind INetworkPrinterManager. Whatever the
 * discoverer reports is raised again from this manager, and a changed event follows each install
 * or removal that succeeds. RetrieveNetworkPrinters only starts a discovery; its results arrive
 * later through the found and completed events. The constructor wires those events, and the
 * lambdas read the event fields each time they run, so a handler attached after construction still
 * gets every later report.
 */
using System;
using System.Net;
using Alsaren.Services.StorageVolumeService.Devices;

namespace Alsaren.Services.SystemServices.NetworkPrinter
{
    /// <summary>
    /// The network printer service: finds SNMP printers (NetworkPrinterDiscoverer) and installs or
    /// removes their queues (NetworkPrinterDriverInstaller). Both do nothing unless the optional
    /// "Network Printer" feature is on.
    /// </summary>
    public class NetworkPrinterManagerImpl : INetworkPrinterManager
    {
        private readonly NetworkPrinterDiscoverer _discoverer;
        private readonly NetworkPrinterDriverInstaller _installer;

        public event EventHandler<NetworkPrinterFoundEventArgs> OnNetworkPrinterFoundEventHandler;
        public event EventHandler OnNetworkPrinterChangedEventHandler;
        public event EventHandler OnNetworkPrinterDiscoverCompletedEventHandler;

        public NetworkPrinterManagerImpl()
        {
            _discoverer = new NetworkPrinterDiscoverer();
            // Subscribers get this manager as the sender, not the discoverer.
            _discoverer.PrinterFound += (sender, e) => Raise(OnNetworkPrinterFoundEventHandler, e);
            _discoverer.DiscoverCompleted += (sender, e) => Raise(OnNetworkPrinterDiscoverCompletedEventHandler, e);
            _installer = new NetworkPrinterDriverInstaller();
        }

        public void RetrieveNetworkPrinters()
        {
            _discoverer.Discover();
        }

        public NetworkPrinterInstallStatus IsDriverInstalled(IPAddress ipAddress, string model)
        {
            // This is a static call, so the check does not go through the installer instance held
            // here.
            return NetworkPrinterDriverInstaller.IsDriverInstalled(ipAddress, model);
        }

        public bool InstallNetworkPrinter(IPAddress ipAddress, string model)
        {
            bool installed = _installer.Install(ipAddress, model);
            // A failed install raises nothing, so listeners only refresh after a real change of
            // the installed queues.
            if (installed)
            {
                Raise(OnNetworkPrinterChangedEventHandler, EventArgs.Empty);
            }
            return installed;
        }

        public bool UnInstallNetworkPrinter(IPAddress ipAddress, string deviceName)
        {
            bool removed = _installer.UnInstall(ipAddress, deviceName);
            if (removed)
            {
                Raise(OnNetworkPrinterChangedEventHandler, EventArgs.Empty);
            }
            return removed;
        }

        public bool IsNetworkPrinterOnline(Printer printer)
        {
            // A null printer counts as offline instead of throwing.
            return printer != null && printer.IsOnline;
        }

        /// <summary>
        /// The handler arrives as an argument, which is a snapshot of the delegate list. A
        /// subscriber removed while the handlers run is still called this once, and a null list,
        /// meaning no subscribers, is skipped.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
