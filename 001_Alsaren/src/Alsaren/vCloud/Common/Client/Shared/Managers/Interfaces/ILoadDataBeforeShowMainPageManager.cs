/*
 * Declares a manager that loads its data synchronously before the main page is shown.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface ILoadDataBeforeShowMainPageManager
    {
        void LoadDataBeforeShowMainPage();
    }
}
