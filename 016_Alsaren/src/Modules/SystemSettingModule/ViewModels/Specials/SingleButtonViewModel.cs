/*
 * Settings item made of one ButtonCommand, built from the given text and action, plus a flag
 * saying whether to show the item's title.
 */
using System;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels
{
    public class SingleButtonViewModel:NamedViewModelBase
    {
        public bool IsShowTitle { get; private set; }
        public ButtonCommand Button { get; private set; }

        public SingleButtonViewModel(string name, string buttonText, Action<object> executeMethod, bool isShowTitle = true) : base(name)
        {
            Button = new ButtonCommand(buttonText, executeMethod, null, null);
            IsShowTitle = isShowTitle;
        }
    }
}
