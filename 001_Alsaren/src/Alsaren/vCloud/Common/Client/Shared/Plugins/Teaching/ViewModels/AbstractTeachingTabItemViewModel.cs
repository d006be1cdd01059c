using System;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Base of the teaching tabs' view models (the views on RegularStandard): the next page of the
    /// tab's list, and the request for a PDF to upload, which the view answers with the chosen path.
    /// </summary>
    public abstract class AbstractTeachingTabItemViewModel : ViewModel
    {
        /// <summary>
        /// Loads the next page of the tab's list (the view runs it at the list's end).
        /// </summary>
        public ButtonCommand SearchMoreCommand { get; protected set; }

        /// <summary>
        /// Asks the view for a PDF file; the view hands the chosen path (empty when none) to the callback.
        /// </summary>
        public event Action<Func<string, Task<bool>>> OnChildUploadPDF;
    }
}
