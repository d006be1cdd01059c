/*
 * Contract for discovering, installing and removing network printers by IP address and model. It
 * raises events when a printer is found, when printers change and when discovery completes.
 */
using System;
using System.Net;
using Alsaren.Services.StorageVolumeService.Devices;

namespace Alsaren.Services.SystemServices.NetworkPrinter
{
    public interface INetworkPrinterManager
    {
        event EventHandler<NetworkPrinterFoundEventArgs> OnNetworkPrinterFoundEventHandler;
        event EventHandler OnNetworkPrinterChangedEventHandler;
        event EventHandler OnNetworkPrinterDiscoverCompletedEventHandler;
        void RetrieveNetworkPrinters();
        /// <summary>
        /// Returns a three-state NetworkPrinterInstallStatus, so callers must handle Unknown
        /// separately from No.
        /// </summary>
        NetworkPrinterInstallStatus IsDriverInstalled(IPAddress ipAddress, string model);
        bool InstallNetworkPrinter(IPAddress ipAddress, string model);
        bool UnInstallNetworkPrinter(IPAddress ipAddress, string deviceName);
        bool IsNetworkPrinterOnline(Printer printer);
    }

    public enum NetworkPrinterInstallStatus
    {
        Yes,
        No,
        Unknown
    }
}
