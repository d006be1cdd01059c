/*
 * Two parameterless subclasses of the setting window and reset window view models; each adds
 * nothing beyond calling its base constructor.
 */
using Alsaren.Modules.SystemSettingModule;
namespace Alsaren.Presentation.Shell.SystemSettingModule.DesignTimer {
    public class DesignSystemSettingWindowViewModel: SystemSettingWindowViewModel {
        public DesignSystemSettingWindowViewModel() {
            
        }
    }

    public class DesignResetWindowViewModel : ResetWindowViewModel {
        public DesignResetWindowViewModel() {
            
        }
    }
}
