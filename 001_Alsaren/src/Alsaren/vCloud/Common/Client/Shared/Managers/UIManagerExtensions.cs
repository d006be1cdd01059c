// Written from its callers (the report template text views' audio input): shows a page over the page shown under
// the given owner type, through the client's UI manager.
using System;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers
{
    public static class UIManagerExtensions
    {
        public static Task ShowPageAsync<T>(this IUIManager uiManager, IPageViewModel dataContext, bool needCached, bool needDisposeLastPage, Type ownerPageType, bool needChangeTopPage)
            where T : IPageViewModel
        {
            return uiManager is UIManager manager
                ? manager.ShowPageAsync<T>(dataContext, needCached, needDisposeLastPage, ownerPageType, needChangeTopPage)
                : uiManager.ShowPageAsync<T>(dataContext, needCached, needDisposeLastPage);
        }
    }
}
