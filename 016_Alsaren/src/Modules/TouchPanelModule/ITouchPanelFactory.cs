/*
 * Factory contract creating touch panel view models and the keys panel.
 */
namespace Alsaren.Modules.TouchPanelModule
{
    public interface ITouchPanelFactory
    {
        TouchPanelViewModels CreateTouchPanelViewModel();

        ITouchKeysPanel CreateTouchPanel();
    }
}
