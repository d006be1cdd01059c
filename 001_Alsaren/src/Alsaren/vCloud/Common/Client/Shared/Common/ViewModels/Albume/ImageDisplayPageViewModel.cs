/*
 * View model for stepping through a list of full-size images. CurrentItem is the only position
 * state. Every change to it recomputes whether the next and previous buttons are visible, and the
 * two commands move it one index at a time within the list bounds.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume
{
    internal class ImageDisplayPageViewModel : BasePageViewModel, IImageDisplayPageViewModel
    {
        private readonly IList<IFullImageViewModel> _items;
        private IFullImageViewModel _currentItem;

        public IFullImageViewModel CurrentItem
        {
            get { return _currentItem; }
            private set
            {
                if (_currentItem != value)
                {
                    _currentItem = value;
                    RefreshCommandStatus();
                    OnPropertyChanged("CurrentItem");
                }
            }
        }

        public ButtonCommand NextItemCommand { get; }

        public ButtonCommand PreviousItemCommand { get; }

        public ImageDisplayPageViewModel(IList<IFullImageViewModel> items, IFullImageViewModel currentItem)
        {
            _items = items;
            NextItemCommand = new ButtonCommand(OnNextItemCommandExecute);
            PreviousItemCommand = new ButtonCommand(OnPreviousItemCommandExecute);
            // Assigned through the property so that command visibility gets computed. A null
            // currentItem equals the initial field value, so no refresh happens and the commands
            // keep the visibility ButtonCommand starts with.
            CurrentItem = currentItem;
        }

        private void RefreshCommandStatus()
        {
            var index = _items.IndexOf(CurrentItem);
            // Example with 3 items: at index 2, next is hidden (3 <= 2 is false) and previous is
            // shown. An item not in the list gives index -1, which hides previous.
            NextItemCommand.IsVisible = index + 1 <= _items.Count - 1;
            PreviousItemCommand.IsVisible = index - 1 >= 0;

        }

        private void OnNextItemCommandExecute(object obj)
        {
            var index = _items.IndexOf(CurrentItem) + 1;
            // Clamps at the last item, so pressing next there reassigns the same item and the
            // setter does nothing.
            if (index > _items.Count - 1)
            {
                index = _items.Count - 1;
            }
            CurrentItem = _items.ElementAt(index);
        }

        private void OnPreviousItemCommandExecute(object obj)
        {
            var index = _items.IndexOf(CurrentItem) - 1;
            if (index < 0)
            {
                index = 0;
            }
            CurrentItem = _items.ElementAt(index);
        }
    }
}
