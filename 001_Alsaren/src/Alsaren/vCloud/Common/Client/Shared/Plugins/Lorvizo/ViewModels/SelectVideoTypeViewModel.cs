/*
 * Builds one option per category name, in the order the names are given, and each option starts
 * unchecked. The collection is filled only at construction. After that only each option's IsSelect
 * changes, and each option's value is kept on its own in this code. Duplicate names give separate
 * options.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// Choice of a video's category: one check box per category, the view keeps one checked.
    /// </summary>
    public class SelectVideoTypeViewModel : BasePageViewModel, ISelectVideoTypeViewModel
    {
        public SelectVideoTypeViewModel(IEnumerable<string> categories)
        {
            // The categories are enumerated once here. A null sequence makes Select throw.
            VideoCategoryOptions = new ObservableCollection<VideoCategoryOptionViewModel>(
                categories.Select(name => new VideoCategoryOptionViewModel(name)));
        }

        public ObservableCollection<VideoCategoryOptionViewModel> VideoCategoryOptions { get; }
    }

    /// <summary>
    /// One category of <see cref="SelectVideoTypeViewModel"/>.
    /// </summary>
    public class VideoCategoryOptionViewModel : ViewModel
    {
        private bool _isSelect;

        public VideoCategoryOptionViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                // Setting the value it already holds raises no change notification.
                if (_isSelect == value) return;
                _isSelect = value;
                OnPropertyChanged(nameof(IsSelect));
            }
        }
    }
}
