using System;
using System.Net;
using System.Printing;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Services.StorageVolumeService.Devices
{
    /// <summary>
    /// A print queue of this machine as the device manager lists it: local, or network when it
    /// prints to a network port or queue.
    /// </summary>
    public class Printer
    {
        /// <summary>
        /// Zoom factor of the printed image when the printer model says nothing else.
        /// </summary>
        public const int PrintableImageZoomFactor = 1;

        public string FullName { get; private set; }

        public string PortName { get; private set; }

        public PrinterType PrinterType { get; private set; }

        public bool IsOnline { get; private set; }

        /// <summary>Whether the queue talks both ways with the printer (its status comes back).</summary>
        public bool IsSupportBidi { get; private set; }

        /// <summary>The product's settings for this printer's driver; null for a driver it has none for.</summary>
        public PrinterAdditionalInformation PrinterAdditionalInformation { get; internal set; }

        internal Printer(string fullName, string portName, PrinterType printerType, bool isOnline)
        {
            FullName = fullName;
            PortName = portName;
            PrinterType = printerType;
            IsOnline = isOnline;
        }

        /// <summary>
        /// A queue as the cart system's printer manager lists it: online or not as it says, with the
        /// driver's additional information and whether the queue talks both ways.
        /// </summary>
        public Printer(PrintQueue queue, bool isOnline, PrinterAdditionalInformation printerAdditionalInformation, bool isSupportBidi)
        {
            var printer = FromQueue(queue);
            FullName = printer.FullName;
            PortName = printer.PortName;
            PrinterType = printer.PrinterType;
            IsOnline = isOnline;
            PrinterAdditionalInformation = printerAdditionalInformation;
            IsSupportBidi = isSupportBidi;
        }

        internal static Printer FromQueue(PrintQueue queue)
        {
            queue.Refresh();
            string portName = queue.QueuePort != null ? queue.QueuePort.Name : string.Empty;
            // A network printer prints to a queue on another server, or to a TCP/IP port (named
            // by its address, as the network printer installer makes it, or "IP_<address>").
            IPAddress address;
            bool isNetwork = queue.FullName.StartsWith(@"\\", StringComparison.Ordinal)
                             || IPAddress.TryParse(portName, out address)
                             || portName.StartsWith("IP_", StringComparison.OrdinalIgnoreCase);
            bool isOnline = !(queue.IsOffline || queue.IsNotAvailable || queue.IsInError || queue.IsPaused);
            return new Printer(queue.FullName, portName, isNetwork ? PrinterType.NetWork : PrinterType.Local, isOnline)
            {
                IsSupportBidi = (queue.QueueAttributes & PrintQueueAttributes.EnableBidi) != 0
            };
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
