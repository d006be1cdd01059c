// Written from its callers (MultiSelectedView, MultiSelectedVerticalView): the view model of a report template
// element whose value is the items checked in its list, joined into one text when the list closes.
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Report.Models;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public class MultiSelectedViewModel : ElementViewModel
    {
        public MultiSelectedViewModel(SingleSelected element) : base(element)
        {
            Items = (element?.Items ?? new List<string>()).Select(i => new CheckedItem { Name = i }).ToList();
        }

        public List<CheckedItem> Items { get; }

        /// <summary>
        /// Sets the value to the checked items, in list order.
        /// </summary>
        public void UpdateText()
        {
            Value = string.Join(",", Items.Where(i => i.IsChecked).Select(i => i.Name));
        }

        public class CheckedItem
        {
            public string Name { get; set; }

            public bool IsChecked { get; set; }
        }
    }

    public class MultiSelectedVerticalViewModel : ElementViewModel
    {
        public MultiSelectedVerticalViewModel(SingleSelected element) : base(element)
        {
            Items = (element?.Items ?? new List<string>()).Select(i => new MultiSelectedViewModel.CheckedItem { Name = i }).ToList();
        }

        public List<MultiSelectedViewModel.CheckedItem> Items { get; }
    }
}
