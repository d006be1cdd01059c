/*
 * Groups color map view models under one category name for the touch panel, copying the given list
 * into an observable collection so views can track later additions and removals.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels
{
    public class ColorMapCategoryViewModel : ActivableViewModel
    {
        public ObservableCollection<ColorMapViewModel> ColorMaps { get; private set; }
        public string Category { get; set; }
        public ColorMapCategoryViewModel(string categoryName, List<ColorMapViewModel> colorMapViewModels)
        {
            this.Category = categoryName;
            this.ColorMaps = new ObservableCollection<ColorMapViewModel>(colorMapViewModels);
        }
    }
}
