/*
 * Models one printer found on the network, built from its model, manufacturer, description and IP
 * address. The constructor fixes the driver install status once, by asking
 * NetworkPrinterDriverInstaller.IsDriverInstalled with the address and model. DisplayName,
 * FullName and CanInstallDriver are worked out again on every read.
 */
using System.Linq;
using System.Net;
using Alsaren.Infrastructure;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Services.SystemServices.NetworkPrinter
{
    public class NetworkPrinter
    {
        private const int DescriptionMaxLength = 17;
        private const string DescriptionReplaceText = "...";

        public string Description { get; private set; }

        /// <summary>
        /// Prefers Model. Otherwise it uses Description, cut when longer than 20 characters to its
        /// first 17 plus "...", so a 25-character description shows as 20 characters. The result is
        /// empty when both are null or empty.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var displayName = string.Empty;
                if (!string.IsNullOrEmpty(this.Model))
                {
                    displayName = this.Model;
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.Description))
                    {
                        if (this.Description.Count() > 20)
                        {
                            displayName = Description.Substring(0, DescriptionMaxLength) + DescriptionReplaceText;
                        }
                        else
                        {
                            displayName = Description;
                        }
                    }
                }
                return displayName;
            }
        }

        public IPAddress IPAddress { get; private set; }
        public string Manufacturer { get; private set; }
        public string Model { get; private set; }

        public string SystemDeviceName
        {
            get; set;
        }

        public NetworkPrinterInstallStatus DriverInstallStatus { get; private set; }
        /// <summary>
        /// Looked up on every read. True only when the model is non-empty and the device manager
        /// lists an entry that supports network printers and whose model text contains this model.
        /// False when no device manager is registered.
        /// </summary>
        public bool CanInstallDriver
        {
            get
            {
                var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
                if (deviceManager != null)
                    return !string.IsNullOrEmpty(this.Model) && deviceManager.PrinterAdditionalInformations.Any(p => p.SupportNetworkPrinter && p.Model.Contains(this.Model));
                return false;
            }
        }

        /// <summary>
        /// The display name followed by the manufacturer in parentheses, for example "Model
        /// 100(Maker)".
        /// </summary>
        public string FullName
        {
            get
            {
                return string.Format("{0}({1})", this.DisplayName, this.Manufacturer);
            }
        }

        public NetworkPrinter(string model, string manufacturer, string description, IPAddress ipAddress)
        {
            
            this.Model = model;
            this.Manufacturer = manufacturer;
            this.IPAddress = ipAddress;
            this.Description = description;
            this.SystemDeviceName = Model;


            // Set only here, so a driver installed or removed after construction is not reflected
            // in this value.
            this.DriverInstallStatus = NetworkPrinterDriverInstaller.IsDriverInstalled(this.IPAddress, this.Model);
        }
    }
}
