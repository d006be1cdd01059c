/*
 * Finds SNMP agents on the network and reports those that look like printers. SetIPAddress has to
 * be called first, because Discover builds its SNMP endpoint from that address. Each agent the
 * discoverer reports goes to DiscovererAgentFound. That handler walks the agent's printer subtree
 * to decide whether it is a printer, reads the device-id entry and the basic description, and
 * raises PrinterFound with a display name, address and manufacturer. MessageParams is a small
 * immutable holder for a received datagram's bytes, a number and the sender endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AfterSales;
using Alsaren.Services.SystemServices.NetworkPrinter.SNMP;
using Alsaren.Services.SystemServices.NetworkPrinter.SNMP.Messaging;
using PrinterDisconver = Alsaren.Services.SystemServices.NetworkPrinter.SNMP.Messaging.Discoverer;

namespace vCloud.Windows.CartSystem.Printer
{
    internal class LocalNetworkPrinterDiscoverer
    {
        private const string PrinterCollectionOID = "1.3.6.1.2.1.43";
        private const string PrinterNameOID = "1.3.6.1.4.1.2699.1.2.1.2.1.1.3";
        private const string BasicDeviceDescription = "1.3.6.1.2.1.1.1.0";
        /// <summary>
        /// Created once in the constructor; its AgentFound event is hooked there and unhooked in
        /// Dispose.
        /// </summary>
        private readonly PrinterDisconver _discoverer;
        /// <summary>
        /// Stays null until SetIPAddress runs; a null address makes the IPEndPoint constructor in
        /// DiscoveringPrinters throw ArgumentNullException.
        /// </summary>
        private IPAddress _iPAddress;
        public event EventHandler<NetworkPrinterInfo> PrinterFound;
        public event EventHandler DiscoverCompleted;

        public LocalNetworkPrinterDiscoverer()
        {
            _discoverer = new PrinterDisconver();
            this._discoverer.AgentFound += this.DiscovererAgentFound;
        }

        public void SetIPAddress(IPAddress ipAddress)
        {
            this._iPAddress = ipAddress;
        }

        public void Discover()
        {
            this.DiscoveringPrinters();

            // Raised after the discoverer's Discover call returns, on the thread that called
            // Discover.
            this.DiscoverCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void DiscoveringPrinters()
        {
            // Targets port 161 with SNMP v1 and the "public" community; the same port and
            // community are used for every per-device query below.
            this._discoverer.Discover(VersionCode.V1, new IPEndPoint(this._iPAddress, 161), new OctetString("public"), 6000);
        }

        private void DiscovererAgentFound(object sender, AgentFoundEventArgs e)
        {
            IPAddress address = e.Agent.Address;
            if (address != null)
            {
                // Non-printers are dropped silently, with no event and no log entry.
                if (this.IsPrinterDevice(address))
                {
                    Variable deviceIdInfo = this.GetDeviceIdInfo(address);
                    string printerType = this.ParsePrinterType(deviceIdInfo);
                    string printerManufacturer = this.ParsePrinterManufacturer(deviceIdInfo);
                    // Each lookup below catches its own errors and yields null or an empty string,
                    // so one failing query still lets PrinterFound fire with the other fields.
                    string description = this.GetDescription(address);

                    string displayName = this.GetDisplayName(printerType, description);
                    this.PrinterFound?.Invoke(this, new NetworkPrinterInfo
                    {
                        Name = displayName,
                        IPAddress = address.ToString(),
                        Manufacturer = printerManufacturer
                    });
                }
            }
        }

        /// <summary>
        /// Prefers the parsed model. Otherwise it uses the description, cut to 20 characters when
        /// it is longer: a 25-character description becomes its first 17 characters plus "...".
        /// When both are empty the name is "".
        /// </summary>
        private string GetDisplayName(string model, string description)
        {
            var name = "";
            if (!string.IsNullOrEmpty(model))
            {
                name = model;
            }
            else if (!string.IsNullOrEmpty(description))
            {
                if (description.Count() > 20)
                    name = description.Substring(0, 17) + "...";
                else
                {
                    name = description;
                }
            }

            return name;
        }

        /// <summary>
        /// A device counts as a printer when the walk of the printer collection subtree returns at
        /// least one variable. Socket or other errors are logged and give false.
        /// </summary>
        private bool IsPrinterDevice(IPAddress deviceAddress)
        {
            List<Variable> list = new List<Variable>();
            try
            {
                bool isWalk = Messenger.Walk(
                      VersionCode.V1,
                      new IPEndPoint(deviceAddress, 161),
                      new OctetString("public"),
                      new ObjectIdentifier(LocalNetworkPrinterDiscoverer.PrinterCollectionOID),
                      list,
                      5000,
                      WalkMode.WithinSubtree) > 0;
            }
            catch (SocketException exSocket)
            {
                Logger.WriteLineError("Check network device socket exception,detail " + exSocket.Message);
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("IsPrinterDevice exception , detail " + ex.Message);
                return false;
            }

            return list.Count != 0;
        }

        /// <summary>
        /// Returns only the first variable under PrinterNameOID. It returns null when the walk
        /// finds nothing or throws, and the parsers below treat null as "no data".
        /// </summary>
        private Variable GetDeviceIdInfo(IPAddress deviceAddress)
        {
            List<Variable> printerInfo;
            try
            {
                printerInfo = new List<Variable>();
                Messenger.Walk(
                        VersionCode.V1,
                        new IPEndPoint(deviceAddress, 161),
                        new OctetString("public"),
                        new ObjectIdentifier(LocalNetworkPrinterDiscoverer.PrinterNameOID),
                        printerInfo,
                        5000,
                        WalkMode.WithinSubtree);

                return printerInfo.FirstOrDefault();
            }
            catch (SocketException exSocket)
            {
                Logger.WriteLineError("Check network device socket exception,detail " + exSocket.Message);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("GetDeviceIdInfo exception , detail " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Only OctetString data is parsed. The text is split on ';', and the first segment whose
        /// lowercase form contains "model" or "mdl" wins. The text after its last ':' is trimmed,
        /// so "MDL: Bar 1" gives "Bar 1". A segment with no ':' is returned whole, trimmed, because
        /// LastIndexOf gives -1 and the substring starts at 0.
        /// </summary>
        private string ParsePrinterType(Variable printerInfo)
        {
            var retValue = string.Empty;
            if (printerInfo != null && printerInfo.Data.TypeCode == SnmpType.OctetString)
            {
                var temp = printerInfo.ToString().Split(';').FirstOrDefault(p => p.ToLower().Contains("model") | p.ToLower().Contains("mdl"));
                if (temp != null)
                    retValue = temp.Substring(temp.LastIndexOf(":", StringComparison.Ordinal) + 1).Trim();
            }

            return retValue;
        }

        /// <summary>
        /// Same parsing as ParsePrinterType, but it matches segments containing "manufacturer" or
        /// "mfg"; "MFG:Foo" gives "Foo".
        /// </summary>
        private string ParsePrinterManufacturer(Variable printerInfo)
        {
            var retValue = string.Empty;
            if (printerInfo != null && printerInfo.Data.TypeCode == SnmpType.OctetString)
            {
                var temp = printerInfo.ToString().Split(';').FirstOrDefault(p => p.ToLower().Contains("manufacturer") | p.ToLower().Contains("mfg"));
                if (temp != null)
                    retValue = temp.Substring(temp.LastIndexOf(":", StringComparison.Ordinal) + 1).Trim();
            }

            return retValue;
        }

        /// <summary>
        /// Gets the single BasicDeviceDescription variable and returns the first result's data as
        /// text, or an empty string when nothing comes back or the request fails.
        /// </summary>
        private string GetDescription(IPAddress deviceAddress)
        {
            var retValue = string.Empty;
            try
            {
                var description = Messenger.Get(VersionCode.V1, new IPEndPoint(deviceAddress, 161), new OctetString("public"), new List<Variable>()
                 {
                     new Variable(new ObjectIdentifier(LocalNetworkPrinterDiscoverer.BasicDeviceDescription))
                 }, 5000);

                if (description.Count > 0)
                    retValue = description.First().Data.ToString();
            }
            catch (SocketException exSocket)
            {
                Logger.WriteLineError("Check network device socket exception,detail " + exSocket.Message);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Get Description exception ,  detail " + ex.Message);
            }

            return retValue;
        }

        /// <summary>
        /// Unhooks the handler so the discoverer no longer calls into this instance.
        /// </summary>
        public void Dispose()
        {
            this._discoverer.AgentFound -= this.DiscovererAgentFound;
        }
    }

    internal sealed class MessageParams
    {
        private readonly byte[] _bytes;
        public IPEndPoint Sender { get; private set; }
        public int Number { get; private set; }
        /// <summary>
        /// Both the bytes and the sender are required. The sender is cast to IPEndPoint, so any
        /// other EndPoint type throws InvalidCastException.
        /// </summary>
        public MessageParams(byte[] bytes, int number, EndPoint sender)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");
            if (sender == null)
                throw new ArgumentNullException("sender");
            _bytes = bytes;
            Number = number;
            Sender = (IPEndPoint)sender;
        }

        /// <summary>
        /// Returns the stored array itself, the same reference passed to the constructor, so
        /// changes made through either reference are visible through the other.
        /// </summary>
        public byte[] GetBytes()
        {
            return _bytes;
        }
    }
}
