/*
 * Report editor page that can preview an untyped object argument.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces
{
    public interface IReportEditorPageViewModel : IPageViewModel
    {
        void Preview(object o);
    }
}
