/*
 * Defines a list entry view model that carries its display text as Description and a free Value
 * string. A variant adds an icon that raises a change notification only when a different icon is
 * set.
 */
using System.ComponentModel;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Infrastructure.ViewModels
{
    public class SelectionItemViewModel : ViewModel
    {
        public string Value { get; set; }
    
        public SelectionItemViewModel(string description)
        {
            Description = description;
        }
    }

    public class IconSelectionItem : SelectionItemViewModel, IIconHost
    {
        IconEnum _icon;
        public IconEnum Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    RaisePropertyChanged(() => Icon);
                }
            }
        }

        public IconSelectionItem(string description):base(description)
        {
        }
    }
}
