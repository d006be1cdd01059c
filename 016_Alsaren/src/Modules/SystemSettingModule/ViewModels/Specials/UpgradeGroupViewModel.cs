/*
 * A settings group with one Check button whose command passes straight to
 * UpgradeService.Instance.CheckUpgrade. The group itself does no upgrade work. It keeps no state
 * beyond the command.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class UpgradeGroupViewModel : GroupViewModel
    {
        public ButtonCommand CheckUpgrade { get; private set; }

     

        #region Construct/Destruction

        public UpgradeGroupViewModel(string name)
            : base(name)
        {
            CheckUpgrade = new ButtonCommand("CheckUpgrade", OnCheckUpgrade)
                               {
                                   Description = "Check",
                               };
        }


        #endregion
        private void OnCheckUpgrade(object args)
        {
            UpgradeService.Instance.CheckUpgrade();
        }
    }
}
