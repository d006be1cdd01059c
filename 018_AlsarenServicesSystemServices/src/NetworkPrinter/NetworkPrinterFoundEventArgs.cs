/*
 * Carries the NetworkPrinter that NetworkPrinterDiscoverer reports through its PrinterFound event.
 */
using System;

namespace Alsaren.Services.SystemServices.NetworkPrinter
{
    public class NetworkPrinterFoundEventArgs : EventArgs
    {
        public NetworkPrinter NetworkPrinter { get; private set; }

        public NetworkPrinterFoundEventArgs(NetworkPrinter networkPrinter) {
            this.NetworkPrinter = networkPrinter;
        }
    }
}
