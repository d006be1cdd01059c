/*
 * Groups a title, an IP address and a port setting into one settings group and adds them to
 * Parameters in that order, after the virtual Initialize hook runs.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using System.Windows.Controls;
using System.Windows;
using Alsaren.Modules.SystemSettingModule.ViewModels;
using Alsaren.Services.MessageService;
using UtilityService;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels
{
    public class ServiceGroupViewModel : GroupViewModel
    {
        public SingleStringViewModel Title { get; protected set; }
        public IpAddressViewModel Address { get; protected set; }
        public PortViewModel Port { get; protected set; }

        public ServiceGroupViewModel(string name)
            : base(name)
        {
            Initialize();

            Parameters.Add(Title);
            Parameters.Add(Address);
            Parameters.Add(Port);
        }

        /// <summary>
        /// Runs from the base constructor before any derived constructor body, so a subclass must
        /// assign Title, Address and Port in its override; this empty version leaves all three null
        /// when they are added.
        /// </summary>
        protected virtual void Initialize() { }
    }
}
