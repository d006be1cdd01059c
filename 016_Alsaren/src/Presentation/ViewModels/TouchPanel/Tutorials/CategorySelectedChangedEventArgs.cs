/*
 * Event data for a tutorial category's selection change, holding the new IsSelected value set at
 * construction.
 */
using System;

namespace Alsaren.Presentation.ViewModels.TouchPanel.Tutorials
{
    public class CategorySelectedChangedEventArgs : EventArgs
    {
        public bool IsSelected { get; private set; }

        public CategorySelectedChangedEventArgs(bool isSelected)
        {
            IsSelected = isSelected;
        }
    }
}
