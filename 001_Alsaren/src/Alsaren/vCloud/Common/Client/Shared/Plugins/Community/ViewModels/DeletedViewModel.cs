/*
 * Abstract base that gives a view model a "Delete" command bound to OnExecuteDelete, which does
 * nothing unless a subclass overrides it.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public abstract class DeletedViewModel : ViewModel
    {
        public ButtonCommand DeleteCommand { get; }

        protected DeletedViewModel()
        {
            DeleteCommand = new ButtonCommand(OnExecuteDelete,"Delete");
        }

        public virtual void OnExecuteDelete(object obj)
        {
            
        }
    }

}
