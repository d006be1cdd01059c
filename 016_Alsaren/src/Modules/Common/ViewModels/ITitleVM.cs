/*
 * A named title holding an observable list of IInfoWindowParameterViewModel rows.
 */
using System;
using System.Collections.ObjectModel;

namespace Alsaren.Modules.Common.ViewModels
{
    public interface ITitleVM
    {
        String Name { get; }
        ObservableCollection<IInfoWindowParameterViewModel> Parameters { get; }
    }
}
