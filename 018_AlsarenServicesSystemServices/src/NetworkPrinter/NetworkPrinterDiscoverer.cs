/*
 * Finds SNMP-capable printers on the local network while the "Network Printer" optional feature is
 * enabled. Discover opens a wizard whose work callback starts a task that broadcasts an SNMP v1
 * discovery on port 161 with the "public" community. Each agent that answers is walked under the
 * printer subtree. If that walk returns anything, the agent's device ID and description are read
 * and a NetworkPrinter is raised through PrinterFound. The wizard closes when the task finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices.NetworkPrinter.SNMP;
using Alsaren.Services.SystemServices.NetworkPrinter.SNMP.Messaging;

using ObjectIDs = Alsaren.Services.SystemServices.NetworkPrinter.SNMP.ObjectIdentifier;

namespace Alsaren.Services.SystemServices.NetworkPrinter
{
    public class NetworkPrinterDiscoverer
    {
        /// <summary>
        /// Subtree whose walk decides whether an agent is a printer: any variable returned under it
        /// counts.
        /// </summary>
        private const string PrinterCollectionOID = "1.3.6.1.2.1.43";
        private const string PrinterNameOID = "1.3.6.1.4.1.2699.1.2.1.2.1.1.3";
        private const string BasicDeviceDescription = "1.3.6.1.2.1.1.1.0";
        private readonly ITaskManager _taskManager;
        private readonly IWizardManager _wizardManager;
        private readonly Discoverer _discoverer;

        /// <summary>
        /// Read once in the constructor. While false, the discoverer, task manager and wizard
        /// manager fields stay null, and Discover checks it before touching them.
        /// </summary>
        private readonly bool _isFeatureOpen;

        #region Event
        public event EventHandler<NetworkPrinterFoundEventArgs> PrinterFound;
        public event EventHandler DiscoverCompleted; 
        #endregion

        public NetworkPrinterDiscoverer()
        {
            // The feature is on only when the setting's text is exactly "1"; the default "0" and
            // any other value leave it off.
            _isFeatureOpen = ResourceManager.AppSettings("Product-OptionalFeatures", "Network Printer", "0") == "1";

            if (_isFeatureOpen)
            {
                _discoverer = new Discoverer();
                _discoverer.AgentFound += DiscovererAgentFound;
                _taskManager = ServiceManager.Instance.GetService<ITaskManager>();
                _wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
            }
        }

        #region Method
        public void Discover()
        {
            if (_isFeatureOpen)
            {
                // DiscoveringPrinters is the wizard's work callback; OnDiscoverTaskFinished closes
                // the wizard later.
                _wizardManager.Startup("Discovering", "WaitingForNetworkScanning", DiscoveringPrinters);

                //Notice that the discover should be asynchronous
                if (DiscoverCompleted != null)
                {
                    // Raised as soon as Startup returns, with no link to OnDiscoverTaskFinished.
                    this.DiscoverCompleted(this, EventArgs.Empty);
                }
            }
        }

        private void DiscoveringPrinters()
        {
            _taskManager
                .StartNewTaskProxy("Discovering",
                                    () => _discoverer.Discover(VersionCode.V1, new IPEndPoint(IPAddress.Broadcast, 161), new OctetString("public"),6000),
                                    OnDiscoverTaskFinished);
        }

        /// <summary>
        /// Returns the first value of the description query as text. It returns an empty string
        /// when nothing comes back or any exception occurs; exceptions are logged and swallowed.
        /// </summary>
        private string GetDescription(IPAddress deviceAddress)
        {
            string deviceDescription = string.Empty;
            try
            {
                var result = Messenger.Get(VersionCode.V1, new IPEndPoint(deviceAddress, 161), new OctetString("public"),new List<Variable>() { new Variable(new ObjectIDs(BasicDeviceDescription))},5000);

                if (result.Count > 0)
                {
                    deviceDescription = result.First().Data.ToString();
                }
            }
            catch (SNMP.Messaging.TimeoutException)
            {
                Infrastructure.Logger.WriteLineError("Check network device description time out");
            }
            catch (SocketException e)
            {
                Infrastructure.Logger.WriteLineError("Check network device socket exception,detail {0}", e.Message);
            }
            catch(Exception e)
            {
                Infrastructure.Logger.WriteLineError("Get Description exception ,  detail {0}",e.Message);
            }
           
            return deviceDescription;
        }

        /// <summary>
        /// A device counts as a printer when the subtree walk returns at least one variable. A
        /// timeout, a socket error or any other exception gives false.
        /// </summary>
        private bool IsPrinterDevice(IPAddress deviceAddress)
        {
            var result = new List<Variable>();
            try
            {
                // WithinSubtree keeps the walk inside the printer subtree, collecting into result
                // with a 5000 ms timeout.
                Messenger.Walk(VersionCode.V1, new IPEndPoint(deviceAddress, 161), new OctetString("public"), new ObjectIDs(PrinterCollectionOID), result, 5000, WalkMode.WithinSubtree); 
            }
            catch (SNMP.Messaging.TimeoutException)
            {
                Infrastructure.Logger.WriteLineError("Check network device detail time out");
                return false;
            }
            catch (SocketException e)
            {
                Infrastructure.Logger.WriteLineError("Check network device socket exception,detail {0}", e.Message);
                return false;
            }
            catch (Exception e)
            {
                Infrastructure.Logger.WriteLineError("IsPrinterDevice exception , detail {0}", e.Message);
                return false;
            }
            
            return result.Count != 0;
        }

        private void InvokeNetworkPrinterFound(NetworkPrinter networkPrinter)
        {
            // The delegate is copied first, so a handler removed after the null check cannot cause
            // a null reference.
            EventHandler<NetworkPrinterFoundEventArgs> @event = PrinterFound;
            if (@event != null)
            {
                @event(this, new NetworkPrinterFoundEventArgs(networkPrinter));
            }
        }

        /// <summary>
        /// Expects an OctetString holding semicolon-separated "key:value" fields. The first field
        /// whose lowercase text contains "model" or "mdl" supplies the text after its last colon,
        /// so "MDL:Model 100" yields "Model 100". Null input, another data type or no match gives
        /// an empty string.
        /// </summary>
        private string ParsePrinterType(Variable printerInfo)
        {
            string deviceType = string.Empty;
            if (printerInfo != null)
            {
                if (printerInfo.Data.TypeCode == SnmpType.OctetString)
                {
                    var info = printerInfo.ToString().Split(';');
                    var type = info.FirstOrDefault(p => p.ToLower().Contains("model") | p.ToLower().Contains("mdl"));
                    if (type != null)
                    {
                        deviceType = type.Substring(type.LastIndexOf(":", StringComparison.Ordinal) + 1).Trim();
                    }
                }
            }
            return deviceType;
        }

        /// <summary>
        /// Same parse as ParsePrinterType, keyed on "manufacturer" or "mfg", so "MFG:Maker" yields
        /// "Maker".
        /// </summary>
        private string ParsePrinterManufacturer(Variable printerInfo)
        {
            string deviceManufacturer = string.Empty;
            if (printerInfo != null)
            {
                if (printerInfo.Data.TypeCode == SnmpType.OctetString)
                {
                    var info = printerInfo.ToString().Split(';');
                    var type = info.FirstOrDefault(p => p.ToLower().Contains("manufacturer") | p.ToLower().Contains("mfg"));
                    if (type != null)
                    {
                        deviceManufacturer = type.Substring(type.LastIndexOf(":", StringComparison.Ordinal) + 1).Trim();
                    }
                }
            }
            return deviceManufacturer;
        }

        /// <summary>
        /// Runs once for each agent that answers. The printer check comes first, so a non-printer
        /// costs only one walk. A printer is still raised when the device ID or description query
        /// fails, with empty strings in those fields.
        /// </summary>
        private void DiscovererAgentFound(object sender, AgentFoundEventArgs e)
        {
            IPAddress ipAddress = e.Agent.Address;
            if (ipAddress != null && IsPrinterDevice(ipAddress))
            {
                var deviceInformation = GetDeviceIdInfo(ipAddress);
                string type = ParsePrinterType(deviceInformation);
                string manufacturer = ParsePrinterManufacturer(deviceInformation);
                string description = GetDescription(ipAddress);

                this.InvokeNetworkPrinterFound(new NetworkPrinter(type, manufacturer, description, ipAddress));
            }
        }

        /// <summary>
        /// Returns the first variable of the walk under PrinterNameOID, or null when the walk
        /// returns nothing or throws; both parsers turn null into empty strings.
        /// </summary>
        private Variable GetDeviceIdInfo(IPAddress deviceAddress)
        {
            try
            {
                var result = new List<Variable>();
                Messenger.Walk(VersionCode.V1, new IPEndPoint(deviceAddress, 161), new OctetString("public"),
                                        new ObjectIDs(PrinterNameOID), result, 5000, WalkMode.WithinSubtree);
                return result.FirstOrDefault();
            }
            catch (SNMP.Messaging.TimeoutException)
            {
                Infrastructure.Logger.WriteLineError("Check network device info time out");
            }
            catch (SocketException e)
            {
                Infrastructure.Logger.WriteLineError("Check network device socket exception,detail {0}", e.Message);
            }
            catch(Exception e)
            {
                Infrastructure.Logger.WriteLineError("GetDeviceIdInfo exception , detail {0}", e.Message);
            }
              
            return null;
        }
         #endregion

        #region private events
        /// <summary>
        /// Closes the wizard that Discover opened, once the discovery task ends.
        /// </summary>
        void OnDiscoverTaskFinished(TaskProxy proxy)
        {
            this._wizardManager.Close();
        }
        #endregion
    }
}
