// Written from its callers (SingleSelectedView, SingleSelectedVerticalView): the view model of a report template
// element whose value is one of the items of its SingleSelected element.
using System.Collections.Generic;
using Alsaren.vCloud.Report.Models;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public class SingleSelectedViewModel : ElementViewModel
    {
        public SingleSelectedViewModel(SingleSelected element) : base(element)
        {
            Items = element?.Items ?? new List<string>();
        }

        public List<string> Items { get; }
    }

    public class SingleSelectedVerticalViewModel : ElementViewModel
    {
        public SingleSelectedVerticalViewModel(SingleSelected element) : base(element)
        {
            Items = element?.Items ?? new List<string>();
        }

        public List<string> Items { get; }
    }
}
