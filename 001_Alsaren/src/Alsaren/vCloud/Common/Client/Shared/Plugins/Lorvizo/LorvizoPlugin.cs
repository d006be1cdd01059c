/*
 * Creates the tab plugin for this feature: the base is given PluginType.Lorvizo, and the tab view
 * model's Description is that type's name as text. Both login sources get the same view model.
 * When the platform reports a login from a personal computer, the constructor also caches the
 * display page view model with the UI manager.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo
{
    public sealed class LorvizoPlugin : ClientPlugin
    {
        public LorvizoPlugin()
            : base(PluginType.Lorvizo)
        {
            IPlatformManager platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            if (platformManager.LoginSource == LoginSource.PersonalComputer)
            {
                ViewModel = new LorvizoTabViewModel() { Description = Type.ToString() };
                var uiManager = AppManager.Instance.GetManager<Managers.Interfaces.IUIManager>();
                uiManager.CachePage<IAlsarenDisplayPageViewModel>();
            }
            else
            {
                ViewModel = new LorvizoTabViewModel() { Description = Type.ToString() };
            }
        }
    }
}
