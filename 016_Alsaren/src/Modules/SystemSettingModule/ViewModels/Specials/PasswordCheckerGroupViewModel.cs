/*
 * Shared base for settings groups that are unlocked by a password. It wires the ReleaseLock
 * command to the subclass's OnReleaseLock, which checks LockPassword. The constructor reads the
 * ReadDongle and shutdown-after-open flags and the cursor service once, for subclasses to use.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.InputServices;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public abstract class PasswordCheckerGroupViewModel : GroupViewModel
    {
        protected readonly bool ReadDongle;
        protected readonly bool ShutDownSoftwareAfterOpenExploror;
        protected ICursorService CursorService;

        public string LockPassword { get; set; }

        public ButtonCommand ReleaseLock { get; private set; }

        protected PasswordCheckerGroupViewModel(string name)
            : base(name)
        {
            ReleaseLock = new ButtonCommand("ReleaseLock", OnReleaseLock) { Description = "ReleaseLock" };
            // ReadDongle is true only when the configured integer is exactly 1, which is also the
            // default; CursorService may come back null, so subclasses check it before use.
            ReadDongle = ResourceManager.GetValue<int>("FactoryDebug", "ReadDongle", 1) == 1;
            ShutDownSoftwareAfterOpenExploror = ResourceManager.GetValue<bool>("Explorer", "ShutDownSoftwareAfterOpenExploror", true);
            CursorService = ServiceManager.Instance.GetService<ICursorService>();
        }

        protected abstract void OnReleaseLock(object args);
    }
}
