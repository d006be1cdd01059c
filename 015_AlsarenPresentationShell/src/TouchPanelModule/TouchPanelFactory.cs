/*
 * Creates a fresh TouchPanelViewModels and TouchKeysPanel on each call. The explicit interface
 * method calls the virtual CreateTouchPanel, so a subclass override also changes what the
 * interface returns.
 */
using Alsaren.Modules.TouchPanelModule;

namespace Alsaren.Presentation.Shell.TouchPanelModule {
    /// <summary>
    /// TouchPanel 和 TouchPanelViewModel 工厂类
    /// </summary>
    public class TouchPanelFactory : ITouchPanelFactory {
        public virtual TouchPanelViewModels CreateTouchPanelViewModel() {
            return new TouchPanelViewModels();
        }

        public virtual TouchKeysPanel CreateTouchPanel() {
            return new TouchKeysPanel();
        }

        ITouchKeysPanel ITouchPanelFactory.CreateTouchPanel() {
            return CreateTouchPanel();
        }
    }
}
