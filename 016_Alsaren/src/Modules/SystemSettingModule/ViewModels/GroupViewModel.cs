/*
 * A named group of setting view models: it extends ItemViewModelBase with a Parameters list that
 * starts empty at construction and can be replaced through its public setter.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels
{
    public class GroupViewModel : ItemViewModelBase, INamedObject<string>
    {
        #region Property

        public NamedList<NamedViewModelBase> Parameters { get; set; }

        #endregion

        public GroupViewModel(string name)
            : base(name)
        {
            Parameters = new NamedList<NamedViewModelBase>();
        }
    }
}
