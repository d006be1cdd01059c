/*
 * Builds the Training client plugin and chooses its page view model from the login source.
 * Mobile-device logins get a TrainingPageViewModel, and every other LoginSource gets a
 * TeachingPageViewModel. In both cases Description is set to the name of the plugin's Type.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training
{
    using Common.ViewModels;
    using Managers;
    using Protocol.Infrastructures;
    using Teaching.ViewModels;
    using ViewModels;

    internal class TrainingPlugin : ClientPlugin
    {
        public TrainingPlugin(LoginSource loginSource)
            :base(PluginType.Training)
        {
            if (loginSource == LoginSource.MobileDevice)
            {
                ViewModel = new TrainingPageViewModel()
                {
                    Description = Type.ToString()
                };
            }
            else
            {
                ViewModel = new TeachingPageViewModel()
                {
                    Description = Type.ToString()
                };
            }
        }
    }
}
