using System;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Page of a terminal's system settings; ScrollToEnd asks the view to show the last settings.
    /// </summary>
    public class AfterSaleSystemSettingPageViewModel : CurrentTaskPageViewModel, IAfterSaleSystemSettingPageViewModel
    {
        public event EventHandler ScrollToEnd;
    }
}
